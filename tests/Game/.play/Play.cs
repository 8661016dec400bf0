using System;
using System.IO;
using MemeWar.Runtime.Battle;
using UnityEngine;

// The player's start and frames (stubs/Player), with frames of 0.05 s one after the other and the keys typed by a
// script that watches the screen: any key at the title once the curtain is gone; in the battle player 2 sends one
// unit against player 1's first, player 1 plays whatever is playable for 10 s and from then on only right after
// each hit on the base (so also right after the decisive one); after the result and a pause both players type on,
// while a unit of player 2 left on the field brings player 1's base down too.
// Prints the screen; the test reads it.
static class Play
{
    private static readonly StringWriter screen = new StringWriter();

    private static int Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        TextWriter console = Console.Out;
        Console.SetOut(screen);
        try
        {
            Player.Start();
            Until("UI: CurtainUI hidden", _ => null);
            Player.Frame(0.05f);
            Player.Frame(0.05f, ' ');
            Until("/Countdown: 发牌!", _ => null);
            int hits = 0, reacting = 0;
            Until("UI: ResultUI shown", i =>
            {
                if (Count("BuildingHit") > hits)
                {
                    hits++;
                    reacting = 3;
                }
                if (Seen("CardArea2/Card1 turns white") && !Seen("Doge(Clone) touches Doge(Clone)") && i % 2 == 0) return 'j';
                return i < 200 || reacting-- > 0 ? "asd"[i % 3] : null;
            });
            for (int i = 0; i < 20; i++) Player.Frame(0.05f);
            Console.WriteLine("Play: keys after the result");
            GameObject late = new GameObject("Late") { tag = "Role" };
            late.AddComponent<Rigidbody2D>().gravityScale = 0;
            late.AddComponent<BoxCollider2D>();
            late.transform.position = new Vector3(-7.5f, 0, 0);
            late.AddComponent<Unit>().Initialize(TeamType.Right, 10, 1, null);
            for (int i = 0; i < 120; i++) Player.Frame(0.05f, "asdjkl"[i % 6]);
            return 0;
        }
        catch (TimeoutException e)
        {
            Console.WriteLine("Play: " + e.Message);
            return 1;
        }
        finally
        {
            console.Write(screen.ToString());
        }
    }

    private static bool Seen(string text) => screen.ToString().Contains(text);

    private static int Count(string text) => screen.ToString().Split(text).Length - 1;

    private static void Until(string text, Func<int, char?> key)
    {
        for (int i = 0; !Seen(text); i++)
        {
            if (i > 2000) throw new TimeoutException("not seen in 100 s of frames: " + text);
            Player.Frame(0.05f, key(i));
        }
    }
}
