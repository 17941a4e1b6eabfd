// The phone: installs the Android head (AlviVioDroid), starts its main-launcher activity on this
// thread (the phone's main thread) and runs the text screen on the console. What the app writes
// to its console goes to the phone's log (logcat), $PHONE_DATA_DIR/logcat.txt, as on Android.
using System;
using System.IO;
using System.Reflection;
using AlviVio.Stubs;

var scherm = Console.Out;
var logcat = Path.Combine(PhoneData.Folder, "logcat.txt");
Console.SetOut(new StreamWriter(logcat, true) { AutoFlush = true });
Telefoon.StartApp(Assembly.Load("AlviVioDroid"));
scherm.WriteLine(PhoneScreen.Hulp + "\n(log van de app: " + logcat + ")");
PhoneScreen.Run(Console.In, scherm);
