// The phone stand-in's start: boots the phone on a data folder, opens the app or the keyboard, then runs typed commands.
using Device;

if (args.Length < 2 || args[0] is not ("app" or "keyboard" or "hardware"))
{
    Console.WriteLine("usage: Device app|keyboard|hardware <data folder>   (then commands on standard input; 'help' lists them)");
    return 2;
}
Console.OutputEncoding = System.Text.Encoding.UTF8;
Phone.Start(args[1]);
// The dictation web service that [xfyy] names, on this machine (README); its port may be taken by another device running.
try
{
    if (args[0] != "app")
        _ = new Speech.DictationServer(17017, "velmerix-key", "velmerix-secret");
}
catch (System.Net.Sockets.SocketException e)
{
    Console.Error.WriteLine("dictation service not started: " + e.Message);
}
Func<string, bool> command;
Action print;
string help;
if (args[0] == "app")
{
    var screen = new AppScreen();
    screen.Launch();
    (command, print) = (screen.Command, () => screen.Print(Console.Out));
    help = "tap <text> | toggle <row text> | pick <item> | type <text> | long <row text> | go <route> | default-ime on|off | yes | no | answer <text> | back | show | quit";
}
else if (args[0] == "hardware")
{
    var keyboard = new HardwareKeyboard();
    keyboard.Start();
    (command, print) = (keyboard.Command, () => keyboard.Print(Console.Out));
    help = "keys <text> | press <key>... | down <key>... | up <key>... | hold <key> <ms> | candi <n> | candilong <n> | show | quit   (key: a character, space, enter, backspace, shift, ctrl, alt, caps, esc or an Android Keycode name)";
}
else
{
    var screen = new KeyboardScreen();
    screen.Start();
    (command, print) = (screen.Command, () => screen.Print(Console.Out));
    help = "type <code> | touch <key label> | long <key label> | candi <n> | open | scan <image> | sms <from> <text> | broadcast <action> [name=value …] | unlock | say <words> | show | quit";
}
print();
while (Console.ReadLine() is { } line)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith('#'))
        continue;
    Console.WriteLine();
    Console.WriteLine("> " + line);
    if (line == "quit")
        break;
    if (line == "help" || !command(line))
        Console.WriteLine("commands: " + help);
    else
        print();
}
return 0;
