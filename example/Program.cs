// Does the CAD host's part: creates the subassembly by its name and calls each request named on
// the command line, in that order.
using System;
using System.Reflection;

class Program
{
    static void Main(string[] args)
    {
        Type type = Assembly.Load("RStO12_Tafel_5_V2020").GetType("Subassembly.RStO12_Tafel_5_V2020", true);
        object subassembly = Activator.CreateInstance(type);
        foreach (string request in args)
            type.GetMethod(request).Invoke(subassembly, null);
    }
}
