// Starts the device with application and activity factories, then drives it from console input and
// output.
AndroidStandIn.Device.Start(() => new GardaNor.MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer), () => new GardaNor.MainActivity());
AndroidStandIn.Device.RunConsole(Console.In, Console.Out);
