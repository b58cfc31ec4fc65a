// Starts the Image Crop app on the Android stand-in device (stubs/Android) and takes typed commands.
using System;
using Android.StandIn;

var device = new Device(args.Length > 0 ? args[0] : "device");
device.LaunchMain(typeof(ImageCrop.MainActivity).Assembly);
device.RunConsole(Console.In, Console.Out);
