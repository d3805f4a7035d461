// The AC code test page of the IR settings: IRACSetting calls HandleLanguage ('direction;cooling;fan mode;temperature'),
// Init, and Reset when the user steps to another code. Each change sends the AC state (mode, power, fan, set point in
// tenths of a degree) with the code being tried (IRACSettingBrandTest).
var state = { mode: 0, power: 1, fan: 3, temp: 250 };

function HandleLanguage(text) {
    var t = text.split(';');
    document.body.dir = t[0];
    document.getElementById('modeLabel').textContent = t[1];
    document.getElementById('fanLabel').textContent = t[2];
    document.getElementById('tempLabel').textContent = t[3];
}

function Init() {
    state = { mode: 0, power: 1, fan: 3, temp: 250 };
    Show();
}

function Reset() { Init(); }

function Show() {
    document.getElementById('temp').textContent = state.temp / 10 + '\u00b0';
    for (var i = 0; i < 4; i++) {
        document.getElementById('fan' + i).className = state.fan == i ? 'on' : '';
        if (i < 3) document.getElementById('mode' + i).className = state.mode == i ? 'on' : '';
    }
    document.getElementById('power').className = state.power == 1 ? 'on' : '';
}

function Send() {
    Show();
    JSInvoker.IRACSettingBrandTest(state.mode, state.power, state.fan, state.temp);
}

function SetMode(mode) { state.mode = mode; Send(); }

function SetFan(fan) { state.fan = fan; Send(); }

function TogglePower() { state.power = state.power == 1 ? 0 : 1; Send(); }

function ChangeTemp(step) { state.temp = Math.max(160, Math.min(300, state.temp + step * 10)); Send(); }
