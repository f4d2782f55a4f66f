// The phone stand-in's console: one command a line on stdin (read on its own thread, carried out on
// the main thread), until quit or the end of input.
using System;
using System.Threading;
using Android.OS;

namespace Solmenix.Phone
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            bool running = true;
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var command = line;
                    var done = new ManualResetEventSlim();
                    Looper.MainLooper.Post(() =>
                    {
                        running = phone.Do(command);
                        done.Set();
                    });
                    done.Wait();
                    if (!running)
                        return;
                }
                Looper.MainLooper.Post(() => running = false);
            }) { IsBackground = true }.Start();
            while (running)
                phone.Pump(100);
        }
    }
}
