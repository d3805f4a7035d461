// The device screen loads a view library here; its plain page uses the browser's own controls, so nothing is needed.
