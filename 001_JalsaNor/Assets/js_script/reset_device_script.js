// The reset instructions (the device type's text from the database): a link to the device's reset help.
document.body.insertAdjacentHTML('beforeend', '<a onclick="JSInvoker.startNewActivity()">?</a>');
