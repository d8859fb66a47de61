/*
 * Drives one training match from the first frame to game over, and returns 0 when the game ends or
 * 1 when it has not ended by 240 seconds of game time. Main loads the level and looks up the
 * GameManager, its touch pad and its texts. It then runs passes of 60 frames, and in each frame it
 * drags the pad toward the nearest agent of another team. After each pass it calls the respawn
 * action when a spawn screen is up, counts targets that appeared or vanished, and prints a status
 * line every ten seconds. Pointer builds the events the pad's handlers receive, and Print stamps
 * each line with game time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;

/// <summary>
/// The start: plays the host's part for one training match. It loads the level, runs frames, does
/// what the player's fingers on the touch pad would do, and prints the course of the match.
/// </summary>
public static class Program
{
    public static int Main()
    {
        // Each run keeps PlayerPrefs in its own temp file, named with a fresh GUID, so crystals
        // and experience saved by one run cannot carry into another. The finally block deletes the
        // file however Main leaves.
        string prefsPath = Path.Combine(Path.GetTempPath(), "training-" + Guid.NewGuid().ToString("N") + ".prefs");
        Engine.PlayerPrefsPath = prefsPath;
        try
        {
            // Reset comes first, then Register, which puts the prefabs and the scene builder in
            // place before Load asks for the scene by name.
            Engine.Reset();
            TrainingLevel.Register();
            TrainingLevel.Load();
            Print("scene " + SceneManager.GetActiveScene().name + " loaded");

            // These lookups rely on the names TrainingLevel.Build gives; Array.Find returns null
            // for a text name that is not there.
            GameManager gameManager = Object.FindObjectOfType<GameManager>();
            MyTouchPad pad = gameManager.GetComponentInChildren<MyTouchPad>(true);
            Vector2 firePoint = pad.fireButtonArea.position;
            // The horizontal axis value at the moment of the press; every later drag is measured
            // from it, so the guns turn by the difference between the target's yaw and this value.
            float pressYaw = 0f;
            Text[] texts = gameManager.GetComponentsInChildren<Text>(true);
            Text scoreText = Array.Find(texts, t => t.name == "MainScoreText");
            Text timerText = Array.Find(texts, t => t.name == "TimerText");
            Text gameOverScoreText = Array.Find(texts, t => t.name == "GameOverScoreText");
            Text crystalsText = Array.Find(texts, t => t.name == "CrystalCoutText");
            Text gameOverText = Array.Find(texts, t => t.name == "GameOverText");
            int maxTargets = Object.FindObjectOfType<DirectorTraining>().maxTargetsCount;

            UIScreen shownScreen = null;
            CharacterStats player = null;
            HashSet<NetworkAgent> targets = new HashSet<NetworkAgent>();
            int spawned = 0;
            int destroyed = 0;
            bool respawnShown = false;
            float nextStatus = 10f;

            // Takes the first active UIScreen and prints it only when it differs from the last one
            // printed, so repeated calls stay quiet while the screen does not change.
            Action showScreen = () =>
            {
                UIScreen screen = Array.Find((UIScreen[])Object.FindObjectsOfType(typeof(UIScreen)), s => s.isActiveAndEnabled);
                if (screen != shownScreen)
                {
                    shownScreen = screen;
                    Print("screen: " + screen.screenType);
                }
            };

            while (!gameManager.GameIsOver)
            {
                // A match that never ends stops here once Time.time passes 240 seconds, with exit
                // code 1.
                if (Time.time > 240f)
                {
                    Print("the match did not end");
                    return 1;
                }

                // One second of frames; the touch pad turns the player's guns to the nearest target.
                for (int frame = 0; frame < 60; frame++)
                {
                    // Before the first respawn there is no player, so no agent is chosen and the
                    // pad is not dragged.
                    NetworkAgent aim = null;
                    if (player != null)
                    {
                        foreach (NetworkAgent agent in (NetworkAgent[])Object.FindObjectsOfType(typeof(NetworkAgent)))
                        {
                            if (agent.TeamId != PlayerSpawner.TeamId && (aim == null ||
                                Vector3.Distance(agent.transform.position, player.transform.position) < Vector3.Distance(aim.transform.position, player.transform.position)))
                            {
                                aim = agent;
                            }
                        }
                    }
                    if (aim != null)
                    {
                        // The drag from the press point turns the guns: half the screen's width is 360 degrees.
                        Vector3 direction = aim.transform.position - player.transform.position;
                        // Dropping the height keeps the direction flat, so only the turn around
                        // the vertical axis is taken.
                        direction.y = 0f;
                        float yaw = Quaternion.LookRotation(direction).eulerAngles.y;
                        // Example: a target yaw of 90, a pressYaw of 0 and a 1920 px wide screen
                        // give 90 × 1920 / 2 / 360 = 240 px to the right of the press point.
                        pad.OnDrag(Pointer(firePoint + new Vector2((yaw - pressYaw) * Screen.width / 2f / 360f, 0f)));
                    }
                    Engine.Frame();
                }

                showScreen();
                // Unity's overloaded equality makes a destroyed CharacterStats compare equal to
                // null, so this branch can run again after the player object is destroyed,
                // provided a spawn screen is showing.
                if (player == null && (shownScreen.screenType == UIScreen.UIScreenType.GameTutorialUI || shownScreen.screenType == UIScreen.UIScreenType.GameRespawnUIPVE))
                {
                    // What the screen's button does when pressed.
                    gameManager.RespawnPlayer();
                    // FindObjectOfType takes the first PlayerController it finds, and its
                    // CharacterStats becomes the player that later frames aim from.
                    player = Object.FindObjectOfType<PlayerController>().GetComponent<CharacterStats>();
                    Print("GameManager.RespawnPlayer(): player at " + player.transform.position + ", health " + player.currentHealth + "/" + player.maxHealth);
                    showScreen();
                    // The axis is read before the press, so the drag offsets start from the value
                    // the pad holds at that moment; the press stays held until OnPointerUp after
                    // game over.
                    pressYaw = CrossPlatformInputManager.GetAxis(pad.horizontalAxisName);
                    pad.OnPointerDown(Pointer(firePoint));
                    Print("touch pad pressed in its fire area and held: fire on, dragging it aims at the nearest target");
                }

                // Targets are all NetworkAgents without a PlayerController; this pass's set is
                // compared with the previous pass's set.
                HashSet<NetworkAgent> now = new HashSet<NetworkAgent>();
                foreach (NetworkAgent agent in (NetworkAgent[])Object.FindObjectsOfType(typeof(NetworkAgent)))
                {
                    if (agent.GetComponent<PlayerController>() == null)
                    {
                        now.Add(agent);
                    }
                }
                int newTargets = 0;
                foreach (NetworkAgent agent in now)
                {
                    if (!targets.Contains(agent))
                    {
                        newTargets++;
                    }
                }
                // Gone = old count + new − current. Example: 4 targets before, and now 3 of them
                // plus 1 new, gives 4 + 1 − 4 = 1 destroyed.
                int goneTargets = targets.Count + newTargets - now.Count;
                // The spawned == 0 and destroyed == 0 tests make each of these messages print only
                // on its first occurrence.
                if (spawned == 0 && newTargets > 0)
                {
                    Print("targets appear at the Respawn points: " + newTargets + " on the field");
                }
                if (destroyed == 0 && goneTargets > 0)
                {
                    Print("first target destroyed: score " + scoreText.text);
                }
                // Once more targets have appeared in total than maxTargets allows on the field,
                // one of them counts as a respawn; with maxTargets 4, the fifth appearance prints
                // this message, and only once.
                if (!respawnShown && spawned + newTargets > maxTargets)
                {
                    respawnShown = true;
                    Print("a destroyed target respawns: " + now.Count + " on the field");
                }
                spawned += newTargets;
                destroyed += goneTargets;
                targets = now;

                // The 0.01 slack lets a pass that ends at 9.999 seconds still count as the
                // 10-second mark.
                if (Time.time >= nextStatus - 0.01f)
                {
                    nextStatus += 10f;
                    Print("timer " + timerText.text + "  score " + scoreText.text + "  targets spawned " + spawned + ", destroyed " + destroyed +
                        ", on the field " + now.Count + (player != null ? "  player health " + player.currentHealth + "/" + player.maxHealth : ""));
                }
            }

            showScreen();
            Print(gameOverText.text + ": timer " + timerText.text + ", " + (gameManager.Win ? "won" : "lost") + ", score " + gameOverScoreText.text +
                ", targets destroyed " + destroyed);
            // crystalsText is read only after GetReward returns, so the printed count is the one
            // after this payout.
            int crystals = gameManager.GetReward();
            Print("GameManager.GetReward(): " + crystals + " crystal(s) paid for the score, crystals now " + crystalsText.text +
                ", experience " + CrystalsManager.GetExperienceCount());
            // Releasing the pad and then running one more second gives the controls frames in
            // which to react before Main returns.
            pad.OnPointerUp(Pointer(firePoint));
            Engine.Run(1f);
            Print("touch pad released: fire off; the match is over");
            return 0;
        }
        finally
        {
            File.Delete(prefsPath);
        }
    }

    // A finger at this screen point, as the event system hands it to the controls.
    static PointerEventData Pointer(Vector2 position)
    {
        // Input.mousePosition is set to the same point, so code that reads the mouse instead of
        // the event sees the finger there too.
        Input.mousePosition = position;
        return new PointerEventData { position = position };
    }

    static void Print(string line)
    {
        // Example: a Time.time of 75.4 prints as [1:15], whole minutes followed by seconds padded
        // to two digits.
        Console.WriteLine("[{0}:{1:00}] {2}", (int)Time.time / 60, (int)Time.time % 60, line);
    }
}
