// The TV remote page. IRTV calls Init with the TV function number of each key (';' between them) and RemoveFlash once the
// blaster has sent a key; a key asks the blaster to send that TV function (TVButtonClicked).
var keyNames = ['Vol -', 'Ch +', 'Menu', 'Ch -', 'Vol +', 'Power', 'Mute', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-/--', '0',
    'Input', 'Return', 'OK', 'Up', 'Left', 'Right', 'Down'];

function Init(list) {
    var keys = document.getElementById('keys');
    keys.innerHTML = '';
    list.split(';').forEach(function (n) {
        var key = document.createElement('button');
        key.textContent = keyNames[n];
        key.onclick = function () {
            key.className = 'flash';
            JSInvoker.TVButtonClicked(parseInt(n));
        };
        keys.appendChild(key);
    });
}

function RemoveFlash() {
    Array.prototype.forEach.call(document.querySelectorAll('.flash'), function (key) { key.className = ''; });
}
