// The phone stand-in: a console program that does for the app what Android and Xamarin.Forms'
// Android platform do. It reads commands from standard input, one a line:
//   tap X Y     a touch (press, then release) at X,Y in units on the page shown
//   press TEXT  clicks the button with that text on the page shown
//   back        the back key
//   quit        ends the program, as does the end of the input
// After each command it writes the screen as PNG to $DEVICE_SCREEN (default screen.png).
using System;

namespace Device
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone(Console.Out, Environment.GetEnvironmentVariable("DEVICE_SCREEN") ?? "screen.png");
            phone.Start();

            string command;
            while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
            {
                phone.Execute(command);
            }
        }
    }
}
