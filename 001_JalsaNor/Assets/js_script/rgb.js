// The colour light page. RGBCWDevice calls InitRGB, HandleLanguage ("direction;working;reset;user guide;mood settings;
// warm-cold;" then labels this page doesn't show), UpdateStatus (its colour, white levels and mood), HideExtra (which
// outputs it has) and Init (the device). A colour or white level picked is sent whole (SingleItemChange: red, green,
// blue, cold, warm, 0-255); a mood button plays that mood (ChangeMood 0-9, the light's ten moods, numbered 1-10 in the
// order of the settings' mood list).
var device = null;

function InitRGB() {
    var moods = document.getElementById('moods');
    moods.innerHTML = '';
    for (var n = 0; n < 10; n++) {
        var button = document.createElement('button');
        button.id = 'mood' + n;
        button.textContent = n + 1;
        button.onclick = JSInvoker.ChangeMood.bind(JSInvoker, n);
        moods.appendChild(button);
    }
}

function HandleLanguage(text) {
    var labels = text.split(';');
    document.getElementById('rgbcw').dir = labels[0];
    document.getElementById('moodsTitle').textContent = labels[4];
}

function Init(d) {
    device = d;
}

function Hex(n) {
    return ('0' + n.toString(16)).slice(-2);
}

function UpdateStatus(model) {
    document.getElementById('colour').value = '#' + Hex(model.CurrentStatusRed) + Hex(model.CurrentStatusGreen) + Hex(model.CurrentStatusBlue);
    document.getElementById('coldLevel').value = model.CurrentStatusColdLight;
    document.getElementById('warmLevel').value = model.CurrentStatusWarmLight;
    document.getElementById('state').textContent = model.CurrentStatusMood < 10 ? model.CurrentStatusMood + 1 : '';
    for (var n = 0; n < 10; n++) {
        var button = document.getElementById('mood' + n);
        if (button)
            button.className = model.CurrentStatusMood == n ? 'chosen' : '';
    }
}

function HideExtra(model) {
    document.getElementById('rgb').style.display = model.DeviceModeRGBStatus ? '' : 'none';
    document.getElementById('cold').style.display = model.DeviceModeColdLightStatus ? '' : 'none';
    document.getElementById('warm').style.display = model.DeviceModeWarmLightStatus ? '' : 'none';
}

function Send() {
    var colour = document.getElementById('colour').value;
    JSInvoker.SingleItemChange(parseInt(colour.substr(1, 2), 16), parseInt(colour.substr(3, 2), 16), parseInt(colour.substr(5, 2), 16),
        parseInt(document.getElementById('coldLevel').value, 10), parseInt(document.getElementById('warmLevel').value, 10));
}
