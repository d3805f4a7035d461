// The door lock page. SmartLockDevice calls Init (the device), HandleLanguage ("direction;alarm;battery"),
// ChangeBatteryStatus, ChangeTime (when it last spoke) and startOTP (a one-time passcode and the seconds it stays good);
// the OTP button asks for a passcode (GetOTP), the clock button opens the lock's timeline (StartTimeLine).
var device = null;
var countdown = null;

function Init(d) {
    device = d;
    document.getElementById('name').textContent = d.F_DeviceName || '';
}

function HandleLanguage(text) {
    var labels = text.split(';');
    document.getElementById('lock').dir = labels[0];
    document.getElementById('batteryLabel').textContent = (labels[2] || '').trim();
}

function ChangeBatteryStatus(level) {
    document.getElementById('battery').textContent = level;
}

function ChangeTime(time) {
    document.getElementById('time').textContent = time;
}

function startOTP(code, seconds) {
    var left = parseInt(seconds, 10);
    document.getElementById('otp').textContent = code;
    clearInterval(countdown);
    var tick = function () {
        document.getElementById('otpLeft').textContent = left > 0 ? left + ' s' : '';
        if (left-- <= 0) {
            clearInterval(countdown);
            document.getElementById('otp').textContent = '';
        }
    };
    tick();
    countdown = setInterval(tick, 1000);
}
