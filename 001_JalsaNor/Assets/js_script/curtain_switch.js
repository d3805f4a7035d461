// The curtain switch page. CurtainSwitchDevice calls HandleLanguage ("curtain;open;close;direction"), Init (the device),
// setAnimationValue and SetProgress (0 or 100: which way it last drove); the buttons ask to open, stop or close
// (CurtainAction: 0 open, 1 stop, 2 close).
var device = null;

function HandleLanguage(text) {
    var labels = text.split(';');
    document.getElementById('title').textContent = labels[0];
    document.getElementById('open').textContent = labels[1];
    document.getElementById('close').textContent = labels[2];
    document.getElementById('curtain').dir = labels[3];
}

function Init(d) {
    device = d;
}

function setAnimationValue(on) {
    document.getElementById('curtain').className = on == 'true' ? 'curtain animated' : 'curtain';
}

function SetProgress(percent) {
    document.getElementById('position').value = percent;
}

function Action(mode) {
    JSInvoker.CurtainAction(device.F_DeviceUID, mode);
}
