// Blank placeholder effect: the XNA stand-in draws no 3D (see README.md).
