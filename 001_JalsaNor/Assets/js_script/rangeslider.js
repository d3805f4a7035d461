// The device screen loads a slider library here; its plain page uses the browser's own controls, so nothing is needed.
