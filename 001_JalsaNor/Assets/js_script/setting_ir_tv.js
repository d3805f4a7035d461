// The TV code test page of the IR settings: IRTVSetting calls Init with the TV function number of each key (';' between
// them) and Reset when the user steps to another code; a key sends that TV function with the code being tried
// (TVButtonClicked).
var keyNames = ['Vol -', 'Ch +', 'Menu', 'Ch -', 'Vol +', 'Power', 'Mute', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-/--', '0',
    'Input', 'Return', 'OK', 'Up', 'Left', 'Right', 'Down'];

function Init(list) {
    var keys = document.getElementById('keys');
    keys.innerHTML = '';
    list.split(';').forEach(function (n) {
        var key = document.createElement('button');
        key.textContent = keyNames[n];
        key.onclick = function () {
            key.className = 'tried';
            JSInvoker.TVButtonClicked(parseInt(n));
        };
        keys.appendChild(key);
    });
}

function Reset() {
    Array.prototype.forEach.call(document.querySelectorAll('.tried'), function (key) { key.className = ''; });
}
