// The phone stand-in's start: boots the phone on a data folder.
using Device;

if (args.Length < 2)
{
    Console.WriteLine("usage: Device app|keyboard <data folder>");
    return 2;
}
Phone.Start(args[1]);
return 0;
