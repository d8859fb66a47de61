/*
 * Checks four small helpers under the simulated engine: packing three booleans into a byte and
 * back, the player count DNSChecker.CheckDNS picks per mode, the splash screen's timed fade and
 * self-hiding, and CollisionChecker's contact flag as a collider enters and leaves its trigger.
 * Each test starts from J13J19Scene.Begin and then drives frames with Engine.Run or Engine.Frame.
 */
using UnityEngine;
using Xunit;
using static J13J19Scene;

public class J19_SmallHelpersTests
{
    [Fact]
    public void J19_ThreeBoolsPackToAByteAndBack()
    {
        Begin();
        for (int value = 0; value < 8; value++)
        {
            // b0 takes bit 2 and b2 takes bit 0, so value 5 gives true, false, true and must pack
            // back to 5. Decompressing writes its results into the shared GameUtils.boolContainer,
            // which is read after each call.
            bool b0 = (value & 4) != 0, b1 = (value & 2) != 0, b2 = (value & 1) != 0;
            Assert.Equal(value, GameUtils.CompressBoolsToByte3(b0, b1, b2));
            GameUtils.DecompressBoolsFromByte3((byte)value);
            Assert.Equal(new[] { b0, b1, b2 }, new[] { GameUtils.boolContainer.bool0, GameUtils.boolContainer.bool1, GameUtils.boolContainer.bool2 });
        }
    }

    [Fact]
    public void J19_CheckDnsGivesFourForModesTwoAndThreeElseEight()
    {
        Begin();
        // Modes 2 and 3 map to 4 players, and every other listed mode, 11 included, maps to 8.
        int[] modes = { 0, 1, 2, 3, 4, 5, 11 };
        int[] players = { 8, 8, 4, 4, 8, 8, 8 };
        for (int i = 0; i < modes.Length; i++)
        {
            Assert.Equal(players[i], DNSChecker.CheckDNS(modes[i]));
        }
    }

    [Fact]
    public void J19_SplashFadesAndHidesItself()
    {
        Begin();
        GameObject splash = new GameObject("Splash");
        CanvasGroup group = splash.AddComponent<CanvasGroup>();
        splash.AddComponent<SplashScreenVisualisation>();

        // Alpha is still 1 at 0.25 s and between 0.3 and 0.7 at 0.4 s, with the object still
        // active. By 0.6 s the object has deactivated itself.
        Engine.Run(0.25f);
        Assert.Equal(1f, group.alpha);
        Engine.Run(0.15f);
        Assert.InRange(group.alpha, 0.3f, 0.7f);
        Assert.True(splash.activeSelf);
        Engine.Run(0.2f);
        Assert.False(splash.activeSelf);
    }

    [Fact]
    public void J19_CollisionCheckerIsTrueOnlyWhileSomethingStaysInside()
    {
        Begin();
        GameObject probe = new GameObject("CollisionChecker");
        probe.AddComponent<SphereCollider>().isTrigger = true;
        CollisionChecker checker = probe.AddComponent<CollisionChecker>();
        GameObject rock = new GameObject("Rock");
        rock.AddComponent<SphereCollider>();
        rock.transform.position = new Vector3(5f, 0f, 0f);

        // The rock at x=5 is outside the trigger sphere, and at x=0.5 it overlaps it. Moving it
        // back clears the flag within one frame.
        Engine.Run(0.1f);
        Assert.False(checker.IsInContact);
        rock.transform.position = new Vector3(0.5f, 0f, 0f);
        Engine.Run(0.1f);
        Assert.True(checker.IsInContact);
        rock.transform.position = new Vector3(5f, 0f, 0f);
        Engine.Frame();
        Assert.False(checker.IsInContact);
    }
}
