// The device screen loads a colour wheel library here; its plain page uses the browser's own controls, so nothing is needed.
