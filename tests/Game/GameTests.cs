using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Tests.Game
{
    public class GameTests
    {
        /// <summary>
        /// The whole game as the player starts it, in a process of its own as the player runs (.play/Play): the console
        /// is what the players see and hear.
        /// </summary>
        [Fact]
        public void PlayersStartTheGameFightAndSeeTheWinnerAfterWhichInputIsOff()
        {
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "Play.dll") },
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            using Process play = Process.Start(start);
            string screen = play.StandardOutput.ReadToEnd();
            play.WaitForExit();

            Assert.True(play.ExitCode == 0, screen);
            int at = 0;
            foreach (string line in new[]
            {
                "Scene: BattleScene loaded", "UI: TitleUI shown MemeWar | 按任意键开始", "UI: LogoUI shown alviRa",
                "UI: CurtainUI hidden", "UI: TitleUI hidden", "Camera: moved from (0.00, 12.00, -10.00) to (0.00, 1.80, -10.00)",
                "UI: BattleUI shown",
                "/Countdown: 准备!", "/Countdown: 开始!", "/Countdown: 发牌!",
                "CardArea1/EnergyBar/Text: 2", "UI: BattleUI/CardArea1/Card1 turns white",
                "Audio: play RoleCreated", "Audio: play Doge", "Doge(Clone) touches Doge(Clone)", "Audio: play RoleHit",
                "RightBaseCollider touches", "Audio: play BuildingHit", "Camera: shook at (0.00, 1.80, -10.00)",
                "Audio: play Victory", "UI: ResultUI shown 玩家1 胜利!", "Play: keys after the result",
                "LeftBaseCollider touches Late",
            })
            {
                at = screen.IndexOf(line, at, StringComparison.Ordinal);
                Assert.True(at >= 0, $"not seen after what came before: {line}\n{screen}");
            }
            Assert.Contains("UI: LogoUI hidden", screen);
            // Player 1 types right after each hit on the base; from the decisive hit on no card is played.
            int boom = screen.LastIndexOf("Audio: play BuildingHit", screen.IndexOf("Audio: play Victory"), StringComparison.Ordinal);
            Assert.DoesNotContain("RoleCreated", screen.Substring(boom));
            // A base falling after the result changes nothing: one victory.
            Assert.Equal(1, screen.Split("Audio: play Victory").Length - 1);
        }
    }
}
