/*
 * Checks progress kept between sessions: the rotating statistics lines and their survival across a
 * restart, XP levelling with its progress fractions and menu display, volume settings with music
 * and pooled one-shot sounds, and the general object pool's delayed return and Clear. MatchTest
 * helpers set up matches and knockouts. A second Start reloads what the first session saved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ProgressTests : MatchTest
    {
        [Fact]
        public void StatisticsResultLinesAreChainedAndSaved()
        {
            Match();
            Run("wait 0.1", "axis Player 1 Attack Right 1", "wait 0.05", "axis Player 1 Attack Right 0");
            KnockOut(Player(), WaitForEnemy());
            // Each call to GetStatisticsInfo yields one line; 60 calls are taken so the list holds
            // the full rotation in order, which the checks on neighbouring lines rely on.
            var lines = Enumerable.Range(0, 60).Select(_ => StatisticsManager.instance.GetStatisticsInfo()).ToList();
            // With one knockout in one match the total line must exist, and the three lines after
            // it are checked at fixed offsets.
            int total = lines.IndexOf("TOTAL OF 1 KNOCKOUTS IN 1 MATCHES");
            Assert.True(total >= 0);
            // The attack at the start of the match, followed by the knockout, must leave at least
            // one landed punch.
            Assert.Matches("^TOTAL OF [1-9][0-9]* PUNCHES LANDED IN 1 MATCHES$", lines[total + 1]);
            Assert.Matches("^PUNCH ACCURACY IS [0-9]+%$", lines[total + 2]);
            Assert.Equal("AVERAGE OF 1 ENEMIES KNOCKED OUT PER GAME", lines[total + 3]);
            Assert.Contains("1 MATCHES PLAYED", lines);
            Assert.Contains("TOTAL OF 0 ENEMIES BEATEN UP WITH WEAPONS", lines);
            // A single player match must produce no per-player lines for player 2.
            Assert.DoesNotContain(lines, l => l.StartsWith("PLAYER 2"));

            // Escape opens the pause menu and EXIT leaves the match; the following Start and
            // single match must add a match while the one knockout stays.
            Run("wait 3", "key Escape", "wait 0.1", "click EXIT", "wait 0.1");
            Start();
            Run("wait 1", "click SINGLE", "click PLAY", "wait 1");
            lines = Enumerable.Range(0, 60).Select(_ => StatisticsManager.instance.GetStatisticsInfo()).ToList();
            Assert.Contains("TOTAL OF 1 KNOCKOUTS IN 2 MATCHES", lines);
        }

        [Fact]
        public void XPRaisesLevelsAndTheMenuShowsProgress()
        {
            Start();
            Run("wait 1");
            var level = PlayerLevel.instance;
            // 35 XP from level 1 crosses two levels, so AddXP returns true and leaves level 3
            // filled to 51/300.
            Assert.True(level.AddXP(0, 35));
            Assert.Equal(3, level.playerLevel);
            Assert.Equal(51f / 300f, level.currentLevelProgress, 3);
            var steps = level.levelingInfo.ToArray();
            Assert.Equal(new[] { 2, 3, 4 }, steps.Select(s => s.nextLevel));
            // levelingInfo holds one step per bar shown: full bars for levels 2 and 3, then the
            // partial bar toward 4.
            Assert.Equal(new[] { 1f, 1f, 51f / 300f }, steps.Select(s => s.rightProgress));
            // showLevelingUI reads true once and false on the next read.
            Assert.True(level.showLevelingUI);
            Assert.False(level.showLevelingUI);
            // Although the second argument is 0, progress moves from 51/300 to 54/300 without a
            // level change, which the false return reports.
            Assert.False(level.AddXP(2, 0));
            Assert.Equal(54f / 300f, level.currentLevelProgress, 3);
            // Exiting through the confirm dialog must save, since the next start shows level 3 and
            // a bar at 54/300.
            Run("click EXIT", "click YES");

            Start();
            Run("wait 1");
            Assert.Equal("3", TextOf("PlayerLevelLabel"));
            Assert.Equal(54f / 300f, Find<PlayerProgressView>().progressBar.fillAmount, 3);
            Assert.Equal(3, PlayerLevel.CurrentLevel);
        }

        [Fact]
        public void VolumesAreSetAndKeptMusicPlaysAndSoundsComeBackToThePool()
        {
            Start();
            Run("wait 1", "slide SFX 0.3", "slide MUSIC 0.2");
            var audio = AudioManager.instance;
            var music = audio.GetComponent<AudioSource>();
            Assert.Equal(0.3f, audio.sfxVolume);
            // The music source's volume matches the MUSIC slider value.
            Assert.Equal(0.2f, music.volume, 3);
            Assert.True(music.isPlaying);
            Assert.Equal("Music", music.clip.name);

            var sound = AudioManager.Play("Punch", Vector3.one);
            Assert.True(sound.gameObject.activeSelf);
            Assert.Equal(Vector3.one, sound.transform.position);
            Assert.True(sound.GetComponent<AudioSource>().isPlaying);
            // The effect's volume must be the SFX volume times 4.5, within 5 percent either way.
            Assert.InRange(sound.GetComponent<AudioSource>().volume, 0.3f * 4.5f * 0.95f, 0.3f * 4.5f * 1.05f);
            // A second Play of the same clip right away returns null.
            Assert.Null(AudioManager.Play("Punch", Vector3.one));
            // After 0.65 s the sound's object is deactivated again.
            Run("wait 0.65");
            Assert.False(sound.gameObject.activeSelf);

            Start();
            Run("wait 1");
            Assert.Equal(0.3f, Find<UnityEngine.UI.Slider>(s => s.name == "SFX").value);
            Assert.Equal(0.2f, AudioManager.instance.GetComponent<AudioSource>().volume, 3);
            Run("slide SFX 0");
            // With SFX at 0, Play returns null.
            Assert.Null(AudioManager.Play("Punch", Vector3.zero));
        }

        [Fact]
        public void PooledObjectsComeBackAfterTheirDelayAndClearBringsAllBack()
        {
            Start();
            Run("wait 1");
            var effect = gardador.Pooling.PoolingManager.Get("WeaponEffects");
            var container = effect.transform.parent;
            // The effect is detached and activated by hand so the test can see ReturnToPool put it
            // back under its container.
            effect.transform.parent = null;
            effect.gameObject.SetActive(true);
            // With a 0.5 s delay the effect is still active at 0.4 s and inactive by 0.55 s.
            effect.ReturnToPool(0.5f);
            Run("wait 0.4");
            Assert.True(effect.gameObject.activeSelf);
            Run("wait 0.15");
            Assert.False(effect.gameObject.activeSelf);
            Assert.Same(container, effect.transform.parent);
            effect.ReturnToPool();
            // Asking for a pool name that gives no object returns null.
            Assert.Null(gardador.Pooling.PoolingManager.Get("Sparks"));

            // Forty requests while each object stays active must give forty distinct objects;
            // Clear then deactivates every one of them.
            var taken = Enumerable.Range(0, 40).Select(_ => gardador.Pooling.PoolingManager.Get("WeaponEffects")).ToList();
            taken.ForEach(p => p.gameObject.SetActive(true));
            Assert.Equal(40, taken.Distinct().Count());
            gardador.Pooling.PoolingManager.Clear();
            Assert.All(taken, p => Assert.False(p.gameObject.activeSelf));
        }
    }
}
