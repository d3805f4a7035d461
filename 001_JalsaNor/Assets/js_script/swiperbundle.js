// The device screen loads a swiper library here; its plain page uses the browser's own controls, so nothing is needed.
