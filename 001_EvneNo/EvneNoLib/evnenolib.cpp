// EvneNoLib: the numerical core of EvneNo, called through DllImport("EvneNoLib.dll").
