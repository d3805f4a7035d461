// The dimmer page. DimmerDevice calls HandleLanguage (the re-adjustment label), Init (the device), SetMinimumValue (the
// dimmer's lowest level) and ChangeValueFromDevice (its level). While the slider is dragged the screen holds the device's
// feedback back (UpdateDimmerEventValue), and the level let go at is sent (ChangeDimmerState).
var device = null;

function HandleLanguage(readjust) {
    document.getElementById('readjust').textContent = readjust;
}

function Init(d) {
    device = d;
    document.getElementById('name').textContent = d.F_DeviceName || '';
}

function Dragging(value) {
    document.getElementById('percent').textContent = value + '%';
    JSInvoker.UpdateDimmerEventValue(false);
}

function SetLevel(value) {
    JSInvoker.UpdateDimmerEventValue(true);
    JSInvoker.ChangeDimmerState(device.F_DeviceUID, 1, parseInt(value, 10));
}

function SetMinimumValue(value) {
    document.getElementById('minimum').textContent = value + '%';
}

function ChangeValueFromDevice(value) {
    document.getElementById('level').value = value;
    document.getElementById('percent').textContent = value + '%';
}
