// Does the host's part: prints, for each key given on the command line, the key and its description.
using System;
using DSPLibrary;

foreach (string key in args)
{
    Console.WriteLine("{0}: {1}", key, gsl_descriptions.get(key));
}
