/* Stand-in for the Windows API dwmapi.dll under Mono: desktop composition is never enabled.
   Mono passes no out-pointer for PreserveSig = false, so the function takes none and its return
   value becomes the managed bool. */
int DwmIsCompositionEnabled(void) { return 0; }
