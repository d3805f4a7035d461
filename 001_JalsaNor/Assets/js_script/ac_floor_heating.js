// The floor-heating page (the thermostat in floor-heating mode): the same calls as the AC page, with power and the set
// point only; it heats (mode 1) at the lowest fan. Temperatures in tenths of a degree, shown / 10, stepped by whole degrees.
var device = null;
var status = { DeviceMode: 1, DevicePower: 0, DeviceTempUnit: 0, DevieFan: 0, SetPointTemp: 240, RoomTemp: 0 };
var minTemp = 160, maxTemp = 300;

function HandleLanguage(text) {
    var labels = text.split(';');
    document.getElementById('ac').dir = labels[0];
    document.getElementById('powerLabel').textContent = labels[3];
}

function Init(d) {
    device = d;
    document.getElementById('name').textContent = d.F_DeviceName || '';
}

function SetMaxTemp(value) { maxTemp = value; }

function SetMinTemp(value) { minTemp = value; }

function ReInitTemperatureGrades() {
    document.getElementById('limits').textContent = minTemp / 10 + '\u00B0 \u2013 ' + maxTemp / 10 + '\u00B0';
}

function RangeInit(s) {
    ReInitTemperatureGrades();
    RefreshUi(s);
}

function RefreshUi(s) {
    status = s;
    document.getElementById('room').textContent = s.RoomTemp / 10 + '\u00B0';
    document.getElementById('setPoint').textContent = s.SetPointTemp / 10 + '\u00B0';
    document.getElementById('power').textContent = s.DevicePower == 1 ? 'ON' : 'OFF';
}

function RangeIRInit(s) { RangeInit(s); }

function RefreshIRUi(s) { RefreshUi(s); }

function Send() {
    JSInvoker.ModifyThermostat(device.F_DeviceUID, 1, status.DevicePower, status.DeviceTempUnit, 0, status.SetPointTemp, status.RoomTemp);
}

function TogglePower() { status.DevicePower = status.DevicePower == 1 ? 0 : 1; Send(); }

function ChangeSetPoint(step) {
    status.SetPointTemp = Math.max(minTemp, Math.min(maxTemp, status.SetPointTemp + step * 10));
    Send();
}
