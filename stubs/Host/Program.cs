// The stand-in device as a console program: boots the app as a phone would and reads the host's commands one a line.
using Host;

var dataDir = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault()
    ?? Environment.GetEnvironmentVariable("STANDIN_DATA_DIR")
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "wordpress-standin-device");
var shell = await Shell.StartAsync(dataDir);
Console.WriteLine(shell.FirstScreen);
while (!shell.Ended && Console.ReadLine() is { } line)
{
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    var result = shell.Run(line);
    if (result.Length > 0) Console.WriteLine(result);
}
await shell.Web.StopAsync();
