// Stands in for the engine's player: runs frames in real time and takes the input device's events from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scene.Build(args);

            BlockingCollection<string> pLines = new BlockingCollection<string>();
            Thread pReader = new Thread(() =>
            {
                string pLine;
                while ((pLine = Console.ReadLine()) != null)
                {
                    pLines.Add(pLine);
                }
                pLines.Add("quit");
            });
            pReader.IsBackground = true;
            pReader.Start();

            Stopwatch pClock = Stopwatch.StartNew();
            double dLast = 0;
            double dWaitUntil = 0;
            while (true)
            {
                while (pClock.Elapsed.TotalSeconds >= dWaitUntil && pLines.TryTake(out string pLine))
                {
                    string[] pWords = pLine.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
                    if (pWords.Length == 0)
                    {
                        continue;
                    }
                    if (pWords[0] == "quit")
                    {
                        return;
                    }
                    try
                    {
                        dWaitUntil = Run(pWords, pClock.Elapsed.TotalSeconds);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(pLine + ": " + e.Message);
                    }
                }

                double dNow = pClock.Elapsed.TotalSeconds;
                Engine.Frame((float)(dNow - dLast));
                dLast = dNow;
                int nSleep = (int)((dNow + 1.0 / 30 - pClock.Elapsed.TotalSeconds) * 1000);
                if (nSleep > 0)
                {
                    Thread.Sleep(nSleep);
                }
            }
        }

        private static double Run(string[] pWords, double dNow)
        {
            switch (pWords[0])
            {
                case "send":
                    GameObject pObject = Engine.Find(pWords[1]);
                    if (pObject == null)
                    {
                        Console.WriteLine("no object " + pWords[1]);
                    }
                    else if (pWords.Length > 3)
                    {
                        pObject.SendMessage(pWords[2], pWords[3]);
                    }
                    else
                    {
                        pObject.SendMessage(pWords[2]);
                    }
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(pWords[1]));
                    break;
                case "wait":
                    return dNow + double.Parse(pWords[1], System.Globalization.CultureInfo.InvariantCulture);
                case "show":
                    Console.WriteLine(Engine.Show());
                    break;
                default:
                    Console.WriteLine("commands: send <object> <method> [arg], key <KeyCode>, wait <seconds>, show, quit");
                    break;
            }
            return 0;
        }
    }
}
