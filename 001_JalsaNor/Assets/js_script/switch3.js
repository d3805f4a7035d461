// The wall switch page. SwitchDevice calls HandleLanguage, Init (the device) and ChangeStatus (each output's level);
// a tap on a channel asks the switch to turn it over (ChangeSwitchState).
var device = null;
var levels = [];

function HandleLanguage(dir) {
    document.getElementById('switch').dir = dir;
}

// Switch1-3 have one to three channels, Switch4 (type 15) four.
function Init(d) {
    device = d;
    document.getElementById('name').textContent = d.F_DeviceName || '';
    var count = { 1: 1, 2: 2, 3: 3, 15: 4 }[d.F_DeviceType] || 1;
    var list = document.getElementById('channels');
    list.innerHTML = '';
    for (var i = 1; i <= count; i++) {
        var button = document.createElement('button');
        button.id = 'channel' + i;
        button.textContent = i;
        button.className = levels[i] > 0 ? 'on' : 'off';
        button.onclick = Toggle.bind(null, i);
        list.appendChild(button);
    }
}

function Toggle(channel) {
    JSInvoker.ChangeSwitchState(device.F_DeviceUID, channel, levels[channel] > 0 ? 0 : 100);
}

function ChangeStatus(status) {
    for (var i = 0; i < status.ChannelsStatus.length; i++) {
        levels[i + 1] = status.ChannelsStatus[i];
        var button = document.getElementById('channel' + (i + 1));
        if (button)
            button.className = levels[i + 1] > 0 ? 'on' : 'off';
    }
}
