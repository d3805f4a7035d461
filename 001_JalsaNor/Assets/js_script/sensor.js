// The sensor page (door, motion or flood). SensorDevice calls Init (the device), HandleLanguage (direction),
// ChangeSensorStatus (the picture of its state), ChangeBatteryStatus and ChangeTime (when it last spoke); the clock
// button opens its timeline (StartTimeLine).
var device = null;

function Init(d) {
    device = d;
    document.getElementById('name').textContent = d.F_DeviceName || '';
}

function HandleLanguage(dir) {
    document.getElementById('sensor').dir = dir;
}

// The screen names the state's picture ("Door-Sensor_disconnect.png" …); this page shows that name.
function ChangeSensorStatus(image) {
    document.getElementById('state').textContent = image.replace(/\.png$/, '').replace(/[_-]/g, ' ');
}

function ChangeBatteryStatus(level) {
    document.getElementById('battery').textContent = level;
}

function ChangeTime(time) {
    document.getElementById('time').textContent = time;
}
