// The Wi-Fi check page: DeviceActivity shows the phone's Wi-Fi (SetWifiName) and, on its confirm button, asks the page to go on (CheckValidation).
function SetWifiName(name) {
    document.getElementById('wifiName').textContent = name || '';
}

function CheckValidation(joinType) {
    var name = document.getElementById('wifiName').textContent;
    var password = document.getElementById('wifiPassword').value;
    if (!name) {
        JSInvoker.GoToWifiSetting();
    } else if (password.length == 0) {
        JSInvoker.WifiPassEmpty(joinType, name);
    } else {
        JSInvoker.SetWifiInformation(name, password);
        JSInvoker.StartEzHelp();
    }
}
