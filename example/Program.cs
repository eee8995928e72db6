// The start: the host's part, what Unity and the scene would do. It builds the scene, wakes ManagersMaster,
// runs the frames and reads the player's commands from standard input, one a line.
using System;

public static class Program
{
    public static int Main(string[] _args)
    {
        Session session = new Session(_args.Length > 0 ? _args[0] : "PlayerPrefs.txt");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!session.Execute(line))
            {
                break;
            }
        }
        return 0;
    }
}
