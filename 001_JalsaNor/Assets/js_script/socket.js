// The socket page. SocketDevice calls Init (the device) and ChangeStatus (its output's level); the power button asks the
// socket to turn over (ChangeSocketState).
var device = null;
var level = 0;

function Init(d) {
    device = d;
    document.getElementById('name').textContent = d.F_DeviceName || '';
}

function Toggle() {
    JSInvoker.ChangeSocketState(device.F_DeviceUID, 1, level > 0 ? 0 : 100);
}

function ChangeStatus(status) {
    level = status.ChannelsStatus[0];
    document.getElementById('power').className = level > 0 ? 'on' : 'off';
}
