// QAVISwin32: the native core of QAVIS, called through DllImport("QAVISwin32.dll").
