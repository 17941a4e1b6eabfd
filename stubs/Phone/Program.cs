// The phone: installs the Android head (AlviVioDroid), starts its main-launcher activity on this
// thread (the phone's main thread) and runs the text screen on the console.
using System;
using System.Reflection;
using AlviVio.Stubs;

Telefoon.StartApp(Assembly.Load("AlviVioDroid"));
Console.WriteLine(PhoneScreen.Hulp);
PhoneScreen.Run(Console.In, Console.Out);
