// Starts at the title and runs the frames from standard input: each line is "FRAMES [BUTTON | AXIS=VALUE]...",
// holding those buttons and axes for FRAMES frames of 0.02 s. The run ends at Quit or at the end of input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

Scenes.Register();
SceneManager.LoadScene("Scenes/Title");
string line;
while (!Host.quit && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length > 0) Host.Run(int.Parse(words[0]), words[1..]);
}
