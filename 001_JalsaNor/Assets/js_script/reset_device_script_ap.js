// The hotspot instructions (the device type's AP text from the database): a link to the device's AP help.
document.body.insertAdjacentHTML('beforeend', '<a onclick="JSInvoker.startDeviceHelp_AP()">?</a>');
