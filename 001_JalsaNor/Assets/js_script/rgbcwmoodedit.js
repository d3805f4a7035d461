// The mood editor. RGBCWDeviceMoodSetting calls InitRGB, HandleLanguage ("direction;" eight labels, "save;
// mood edit title"), DrawAvalible (the mood as the light keeps it: colours, how many play, direct or gradient, seconds
// each), HideExtra (which outputs the light has) and Init (the device). A colour picked is shown on the light
// (SingleItemChange); Save sends the mood as JSON (SaveMood: items[10] of R, G, B, C, W, transitionType, transitionTime,
// currenttotal).
var device = null;

function Row(n) {
    return '<p id="row' + n + '">' + (n + 1) + ' <input id="colour' + n + '" type="color" value="#000000" onchange="Preview(' + n + ')" />'
        + ' <span class="cold">&#x2744; <input id="cold' + n + '" type="number" min="0" max="255" value="0" /></span>'
        + ' <span class="warm">&#x2600; <input id="warm' + n + '" type="number" min="0" max="255" value="0" /></span></p>';
}

function InitRGB() {
    var html = '';
    for (var n = 0; n < 10; n++)
        html += Row(n);
    document.getElementById('colours').innerHTML = html;
}

function HandleLanguage(text) {
    var labels = text.split(';');
    document.getElementById('mood').dir = labels[0];
    document.getElementById('save').textContent = labels[9];
    document.getElementById('title').textContent = labels[10];
    // a direct change flashes from colour to colour, a gradient fades
    document.getElementById('direct').textContent = labels[3];
    document.getElementById('gradient').textContent = labels[1];
}

function Init(d) {
    device = d;
}

function Hex(n) {
    return ('0' + n.toString(16)).slice(-2);
}

function Channels(n) {
    var colour = document.getElementById('colour' + n).value;
    return { R: parseInt(colour.substr(1, 2), 16), G: parseInt(colour.substr(3, 2), 16), B: parseInt(colour.substr(5, 2), 16),
        C: parseInt(document.getElementById('cold' + n).value, 10) || 0, W: parseInt(document.getElementById('warm' + n).value, 10) || 0 };
}

function DrawAvalible(model) {
    document.getElementById('transitionType').value = model.FunctionSettingModeType;
    document.getElementById('transitionTime').value = model._FunctionSettingInterval;
    document.getElementById('currenttotal').value = model._FunctionSettingTotalColor;
    var list = model.FunctionSettingColorList || [];
    for (var n = 0; n < 10 && n < list.length; n++) {
        document.getElementById('colour' + n).value = '#' + Hex(list[n].Item1) + Hex(list[n].Item2) + Hex(list[n].Item3);
        document.getElementById('cold' + n).value = list[n].Item4;
        document.getElementById('warm' + n).value = list[n].Item5;
    }
}

function HideExtra(model) {
    var cold = document.getElementsByClassName('cold'), warm = document.getElementsByClassName('warm');
    for (var n = 0; n < cold.length; n++) {
        cold[n].style.display = model.DeviceModeColdLightStatus ? '' : 'none';
        warm[n].style.display = model.DeviceModeWarmLightStatus ? '' : 'none';
    }
}

function Preview(n) {
    var c = Channels(n);
    JSInvoker.SingleItemChange(c.R, c.G, c.B, c.C, c.W);
}

function Save() {
    var items = [];
    for (var n = 0; n < 10; n++)
        items.push(Channels(n));
    JSInvoker.SaveMood(JSON.stringify({ items: items, transitionType: document.getElementById('transitionType').value,
        transitionTime: document.getElementById('transitionTime').value, currenttotal: document.getElementById('currenttotal').value }));
}
