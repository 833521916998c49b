// Stand-in für die Java-Laufzeit (java/bin/javaw.exe): gibt aus, womit und wo sie gestartet wurde.
using System;

class Javaw
{
    static void Main(string[] args)
    {
        // Only prints; the real javaw runs the given jar.
        Console.WriteLine("javaw " + string.Join(" ", args) + " (in " + Environment.CurrentDirectory + ")");
    }
}
