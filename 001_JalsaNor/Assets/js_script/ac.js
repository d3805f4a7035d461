// The thermostat page. ACDevice calls HandleLanguage ("direction;mode;fan speed;power;auto;high;low;medium"),
// SetMaxTemp/SetMinTemp and ReInitTemperatureGrades (the set point's limits), RangeInit then RefreshUi (the thermostat's
// status; the IR AC's RangeIRInit and RefreshIRUi likewise) and Init (the device). Each change sends the whole status
// (ModifyThermostat: mode 0 cool 1 heat 2 dry, power 0/1, unit, fan 0 low 1 medium 2 high 3 auto, set point, room).
// Temperatures come and go in tenths of a degree, as the thermostat keeps them; the page shows them / 10 and steps whole
// degrees (10).
var device = null;
var status = { DeviceMode: 0, DevicePower: 0, DeviceTempUnit: 0, DevieFan: 0, SetPointTemp: 240, RoomTemp: 0 };
var minTemp = 160, maxTemp = 300;

function HandleLanguage(text) {
    var labels = text.split(';');
    document.getElementById('ac').dir = labels[0];
    document.getElementById('modeLabel').textContent = labels[1];
    document.getElementById('fanLabel').textContent = labels[2];
    document.getElementById('powerLabel').textContent = labels[3];
    document.getElementById('fan3').textContent = labels[4];
    document.getElementById('fan2').textContent = labels[5];
    document.getElementById('fan0').textContent = labels[6];
    document.getElementById('fan1').textContent = labels[7];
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
    for (var i = 0; i < 4; i++) {
        if (i < 3)
            document.getElementById('mode' + i).className = s.DeviceMode == i ? 'chosen' : '';
        document.getElementById('fan' + i).className = s.DevieFan == i ? 'chosen' : '';
    }
}

function RangeIRInit(s) { RangeInit(s); }

function RefreshIRUi(s) { RefreshUi(s); }

function Send() {
    JSInvoker.ModifyThermostat(device.F_DeviceUID, status.DeviceMode, status.DevicePower, status.DeviceTempUnit, status.DevieFan, status.SetPointTemp, status.RoomTemp);
}

function TogglePower() { status.DevicePower = status.DevicePower == 1 ? 0 : 1; Send(); }

function SetMode(mode) { status.DeviceMode = mode; Send(); }

function SetFan(fan) { status.DevieFan = fan; Send(); }

function ChangeSetPoint(step) {
    status.SetPointTemp = Math.max(minTemp, Math.min(maxTemp, status.SetPointTemp + step * 10));
    Send();
}
