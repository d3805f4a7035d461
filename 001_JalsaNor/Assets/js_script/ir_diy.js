// The DIY remote page: 30 keys the blaster has learned. IRDiy calls Init with their names (each followed by ';') and
// RemoveFlash once the blaster has sent a key; a key asks the blaster to send it (DIYButtonClicked), its pencil opens the
// key's settings (DIYEditButtonClicked: name and learning).
function Init(names) {
    var keys = document.getElementById('keys');
    keys.innerHTML = '';
    names.split(';').slice(0, -1).forEach(function (name, n) {
        var row = document.createElement('div');
        var key = document.createElement('button');
        key.textContent = name;
        key.onclick = function () {
            key.className = 'flash';
            JSInvoker.DIYButtonClicked(n);
        };
        var edit = document.createElement('button');
        edit.className = 'edit';
        edit.innerHTML = '&#x270E;';
        edit.onclick = function () { JSInvoker.DIYEditButtonClicked(n); };
        row.appendChild(key);
        row.appendChild(edit);
        keys.appendChild(row);
    });
}

function RemoveFlash() {
    Array.prototype.forEach.call(document.querySelectorAll('.flash'), function (key) { key.className = ''; });
}
