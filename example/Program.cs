// The host's part of the game: builds the scene (Scene.cs), runs frames and reads typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Program reads typed commands until end of input or a bare "quit", running each one against the
/// scene that Scene.Build made.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed once at start and again for any first word that Command doesn't know.
    /// </summary>
    const string Help = "commands: wait SECONDS | click Type.Method [arg] | button Submit|Cancel|Jump | axis NAME VALUE | "
        + "touch left|right|off | key Escape | controller NAME|off | ads fill|nofill|watch|close | signin ok|unavailable | show | quit";

    public static void Main()
    {
        Scene.Build();
        Host.Frame();
        Console.WriteLine(Help);
        string line;
        // Only a line that trims to exactly "quit" ends the loop. "quit now" goes to Command,
        // whose default case prints the help.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // RemoveEmptyEntries means repeated spaces make no empty words, and a blank line gives
            // zero words and is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                Command(words);
            }
        }
        // Unity writes the PlayerPrefs when the application quits.
        PlayerPrefs.Save();
    }

    static void Command(string[] words)
    {
        // A command with no second word gets "" here, so "touch" alone falls through to the off
        // case.
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse with a dot in any locale. A bad number
                // throws, and nothing here or in Main catches it.
                Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(arg, words.Length > 2 ? words[2] : null);
                break;
            case "button":
                Host.PressButton(arg);
                Host.Frame();
                break;
            case "axis":
                Host.SetAxis(arg, float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "touch":
                // For a screen 800 wide, "left" touches at x 200 and "right" at 600. Any other
                // word clears the touch.
                Host.SetTouch(arg == "left" ? Screen.width * 0.25f : arg == "right" ? Screen.width * 0.75f : (float?)null);
                break;
            case "key":
                Host.PressKey(Enum.Parse<KeyCode>(arg));
                Host.Frame();
                break;
            case "controller":
                Host.SetController(arg == "off" ? null : arg);
                break;
            case "ads":
                // "fill" sets Fill and "nofill" clears it, while every other word keeps it. In the
                // same way, "watch" and "close" set or clear WatchToEnd, so "ads watch" leaves
                // Fill as it was.
                AdsHost.Fill = arg == "fill" || (arg != "nofill" && AdsHost.Fill);
                AdsHost.WatchToEnd = arg == "watch" || (arg != "close" && AdsHost.WatchToEnd);
                break;
            case "signin":
                // Any word but "ok" makes sign-in unavailable, including no word at all.
                PlayGamesHost.SignInAvailable = arg == "ok";
                break;
            case "show":
                // FindObjectsOfType by default finds only active objects, so texts on hidden menus
                // are not listed.
                foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                {
                    Console.WriteLine(text.name + ": " + text.text);
                }
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    /// <summary>A button press: calls the method on the active component of that type.</summary>
    public static void Click(string target, string arg)
    {
        // "MainMenu.Play" splits into the type "MainMenu" and the method "Play". A target with no
        // dot uses the same word as both type and method.
        string[] parts = target.Split('.');
        // The first active component whose short type name matches is used, and namespaces are not
        // compared.
        MonoBehaviour component = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == parts[0]);
        // A public instance method with no parameters is looked up when no argument is given, and
        // one with exactly one parameter otherwise.
        MethodInfo method = component?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == parts.Last() && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (method == null)
        {
            Console.WriteLine("no active " + target);
            return;
        }
        // The text argument is converted to the parameter's type, e.g. "3" becomes int 3 for an
        // int parameter.
        object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        try
        {
            method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            // Only exceptions thrown inside the called method are caught. They are logged and the
            // command loop goes on.
            Debug.LogError(e.InnerException);
        }
    }
}
