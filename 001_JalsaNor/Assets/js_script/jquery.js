// The device screen loads jQuery here; its plain page uses the browser's own controls, so nothing is needed.
