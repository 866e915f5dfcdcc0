// Does the engine's part for the patcher scene: builds it, wires its buttons and events, and runs
// frames until the game scene is loaded or the patch cannot go on.
// Usage: PatcherHost [GAME_FOLDER] [LANGUAGE 0-5] [standalone]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MGPatcherClient.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

if (args.Length > 0) Directory.SetCurrentDirectory(args[0]);
int language = args.Length > 1 ? int.Parse(args[1]) : 0;

GameObject patcher = new GameObject("Patcher");
ProgressPatch progressPatch = patcher.AddComponent<ProgressPatch>();
var texts = new Dictionary<string, Text>();
foreach (string name in new[] { "status", "progress", "version", "error" }) texts[name] = new GameObject(name).AddComponent<Text>();
progressPatch.statusUpdateText = texts["status"];
progressPatch.progressText = texts["progress"];
progressPatch.versionText = texts["version"];
progressPatch.errorText = texts["error"];
progressPatch.progressBar = new GameObject("progressBar").AddComponent<Image>();
progressPatch.languageMenu = new GameObject("languageMenu").AddComponent<Dropdown>();
progressPatch.languageMenu.value = language;
progressPatch.OnChangeLanguage(language);
MGPatcherControllVersion controllVersion = patcher.AddComponent<MGPatcherControllVersion>();
controllVersion.isSeparateProgram = args.Length > 2 && args[2] == "standalone";
MGPatcherUpdater updater = patcher.AddComponent<MGPatcherUpdater>();

bool updateClicked = false, serverDown = false;
string errorAtClick = null;
controllVersion.UpgradeRequired.AddListener(() => { updateClicked = true; errorAtClick = texts["error"].text; });
controllVersion.UpgradeRequired.AddListener(progressPatch.OnClickUpdate);
controllVersion.UpgradeNotRequired.AddListener(progressPatch.OnClickPlay);
updater.UpdateDone.AddListener(progressPatch.OnClickPlay);
controllVersion.ServerNotAvailable.AddListener(() => serverDown = true);

var shown = new Dictionary<string, string>();
for (bool end = false; ; Thread.Sleep(10))
{
    EngineLoop.RunFrame();
    foreach (var text in texts)
    {
        if (text.Value.text == null || shown.GetValueOrDefault(text.Key) == text.Value.text) continue;
        shown[text.Key] = text.Value.text;
        Console.WriteLine(text.Key + ": " + text.Value.text);
    }
    if (end) break;
    // One more frame after the end, so that the last texts are shown.
    end = !patcher || serverDown || (updateClicked && texts["error"].text != errorAtClick);
}
Console.WriteLine("scene: " + SceneManager.GetActiveScene().buildIndex);
return patcher ? 1 : 0;
