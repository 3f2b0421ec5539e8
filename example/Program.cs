using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then reads the player's commands, one a line, and after each prints
/// one line of what the screen shows. Each command is followed by a fifth of a second of play.
/// </summary>
public static class Program
{
    const string Commands = "commands: play | key RightArrow|LeftArrow|A|D | touch X | wait SECONDS | home | garage | garage next"
        + " | show CAR | buy | drive | spin | drag DX DY | close | quit";

    public static void Main()
    {
        Scene.Load();
        Console.WriteLine(Commands);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (words.Length > 0)
                {
                    Console.WriteLine(Command(Scene.current, words) ? Show(Scene.current) : Commands);
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Commands);
            }
        }
    }

    static bool Command(Scene scene, string[] words)
    {
        switch (words[0])
        {
            case "play": scene.ui.Play(); break;
            case "key": EngineHost.PressKey(Enum.Parse<KeyCode>(words[1])); break;
            case "touch": EngineHost.TouchAt(float.Parse(words[1])); break;
            case "wait": EngineHost.Run(float.Parse(words[1])); return true;
            case "home": scene.car.RestartGame(); break;
            case "garage": scene.ui.OpenGarage(words.Length > 1 && words[1] == "next"); break;
            case "show": scene.garage.GetComponent<UICenterOnChild>().CenterOn(scene.garage.transform.Find(words[1])); break;
            case "buy": scene.ui.BuyCar(); break;
            case "drive": scene.ui.DriveCar(); break;
            case "spin": scene.ui.Spin(); break;
            case "drag": Drag(float.Parse(words[1]), float.Parse(words[2])); break;
            case "close": scene.wheel.Close(); break;
            default: return false;
        }
        EngineHost.Run(0.2f);
        return true;
    }

    // Presses on the wheel right of its centre, drags by dx, dy over four frames, and lets go.
    public static void Drag(float dx, float dy)
    {
        Vector3 press = new Vector3(UnityEngine.Screen.width / 2f + 100, UnityEngine.Screen.height / 2f, 0);
        for (int i = 0; i <= 4; i++)
        {
            EngineHost.SetMouse(true, press + new Vector3(dx, dy, 0) * (i / 4f));
            EngineHost.Frame();
        }
        EngineHost.SetMouse(false, press + new Vector3(dx, dy, 0));
    }

    static string Show(Scene scene)
    {
        UIController ui = scene.ui;
        string line = "score " + ui.scoreLabel.text + " | coins " + ui.coinLabel.text + " | tickets " + ui.ticketLabel.text
            + " | lane " + scene.car.GetCurrentLane();
        if (ui.gameOverPanel.activeSelf)
        {
            line += " | GAME OVER";
        }
        CarGrid garage = scene.garage;
        if (garage.gameObject.activeSelf)
        {
            line += " | garage " + CarManager.selectedCarInMenu + (garage.playButton.activeSelf ? " [play]"
                : garage.onlyCoinButton.activeSelf ? " [buy " + garage.coinPriceOnly.text + " coins]"
                : " [buy " + garage.coinPrice.text + " coins or " + garage.realPrice.text + "]")
                + (garage.x2coinicon.activeSelf ? " x2" : "") + (garage.noadsicon.activeSelf ? " no-ads" : "");
        }
        if (scene.wheel.carkOpen)
        {
            line += " | wheel prize " + Enumerable.Range(0, 8).First(i => scene.wheel.popup.transform.Find(i.ToString()).gameObject.activeSelf);
        }
        else if (scene.wheel.carkPlaying)
        {
            line += " | wheel spinning";
        }
        return line;
    }
}
