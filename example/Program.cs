// Unity is not here to load the scenes: this builds them with the stand-in engine, starting at Intro or at
// the scene named as the argument, and runs the player loop on the commands typed on standard input.
Host.Start(args.Length > 0 ? args[0] : "Intro");
Host.Run(System.Console.In, System.Console.Out);
