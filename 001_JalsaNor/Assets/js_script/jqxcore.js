// The device screen loads the knob library here; its plain page uses the browser's own controls, so nothing is needed.
