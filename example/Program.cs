using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: does Unity's part (loads the scenes, runs the frames, feeds input) and tours the game,
// printing what a player reads: the menu, level "1"'s info, a run of it to the finish, the menu again.
Scenes.Register();
SceneManager.LoadScene(0);
Host.Run(2);
Console.WriteLine($"Main menu: [{Scenes.Text("Play")}] [{Scenes.Text("Options")}] [{Scenes.Text("Exit")}]");
Host.Click("Play");
Console.WriteLine($"{Scenes.Text("Title")}: " + string.Join(" ", new[] { "1", "2", "3" }.Select(l => $"[{l}: {Medal(l)}]")));
Host.Click("1");
Console.WriteLine($"Level 1: {Scenes.Text("LevelInfo")}\n  {Scenes.Text("YourTime")}; medal times {Scenes.Text("MedalTime0")} {Scenes.Text("MedalTime1")} {Scenes.Text("MedalTime2")}");

Host.Click("Start");
Host.Run(2);
Console.WriteLine($"Level {SceneManager.GetActiveScene().name}: running forward...");
Host.Press("<Keyboard>/w");
for (int frame = 0; frame < 3600 && GameObject.Find("Finish") == null; frame++)
    Host.Run();
Host.Release("<Keyboard>/w");
Console.WriteLine($"  {Scenes.Text("FinalTime")}, medal: {GameObject.Find("FinalMedal").GetComponent<Image>().sprite?.name ?? "none"}\n  {Scenes.Text("Review")}");

Host.Click("MainMenu");
Host.Run(2);
Host.Click("Play");
Console.WriteLine($"Back in the menu: level 1 is {Medal("1")}");
Host.Click("Exit");
Host.Run();

// The colour that ButtonScript.ColoringLevelButtons gave to a level's button.
static string Medal(string level) => GameObject.Find(level).GetComponent<Image>().color switch
{
    { r: 0.94f } => "gold",
    { r: 0.73f } => "silver",
    { r: 0.72f } => "bronze",
    _ => "no medal",
};
