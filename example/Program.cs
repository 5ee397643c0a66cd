// Starts in MainMenu or the scene named on the command line, then runs the commands typed on standard input.
Host.Start(args.Length > 0 ? args[0] : "MainMenu");
Host.Run(System.Console.In);
