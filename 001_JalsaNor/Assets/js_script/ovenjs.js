// The oven page. OvenDevice calls HandleLanguage ("direction;save;start;working;end"), Init with the oven's state (power,
// lamp, started, child lock, program, temperature, fast heating, paused, the clock in minutes of the day, the cooking
// time left in seconds) and Init with the device. Each control writes one data point: PowerPress, LampPress, LockPress
// ("1" on, "0" off), ActionPress ("1" start, "2" pause, "0" stop), ModePress (a program: "16" + its number) and
// CelciusPress (the temperature).
var power = false, lamp = false, childLock = false;
var labels = [];

function HandleLanguage(text) {
    labels = text.split(';');
    document.getElementById('oven').dir = labels[0];
    document.getElementById('start').textContent = labels[2];
}

function Two(n) {
    return ('0' + n).slice(-2);
}

function Init(isOn, lampOn, started, locked, program, temperature, fastHeating, paused, clockMinutes, cookingSeconds) {
    if (typeof isOn == 'object')
        return; // the device record, which this page doesn't need
    power = isOn;
    lamp = lampOn;
    childLock = locked;
    document.getElementById('power').className = power ? 'on' : '';
    document.getElementById('lamp').className = lamp ? 'on' : '';
    document.getElementById('lock').className = childLock ? 'on' : '';
    document.getElementById('program').value = program;
    document.getElementById('temperature').value = temperature;
    document.getElementById('clock').textContent = Two(Math.floor(clockMinutes / 60)) + ':' + Two(clockMinutes % 60);
    document.getElementById('cooking').textContent = Two(Math.floor(cookingSeconds / 60)) + ':' + Two(cookingSeconds % 60);
    document.getElementById('state').textContent = started ? (paused ? '\u23F8' : (labels[3] || '') + (fastHeating ? ' \u2191' : '')) : '';
}

function PowerPress(value) { JSInvoker.PowerPress(value); }

function LampPress(value) { JSInvoker.LampPress(value); }

function LockPress(value) { JSInvoker.LockPress(value); }

function ActionPress(value) { JSInvoker.ActionPress(value); }

function ModePress(value) { JSInvoker.ModePress(value); }

function CelciusPress(value) { JSInvoker.CelciusPress(value); }
