/*
 * Loads the title, config and credit scenes through Game's host. It checks that volumes are read
 * from and saved to the settings file under either decimal mark, that menu choices load scenes or
 * quit after the fade, and that one SoundManager carries across scenes.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The title menu, the settings screen, the credits and the sound across them.
public class MenuTests : Game
{
    [Fact]
    public void TitleReadsTheVolumesPlaysItsMusicAndFadesIn()
    {
        // With no settings file, both volumes start at 1; values written with a period must read
        // back correctly under a comma culture.
        File.Delete(iniPath);
        Load("Scenes/Title");
        Assert.Contains("Play Title 1.00", Log);
        Assert.Equal(1f, Sound.GetSEVolume());

        File.WriteAllText(iniPath, "[sotd]\nBGM=0.5\nSE=0.25\n");
        InCommaCulture(() => Load("Scenes/Title"));
        Assert.Contains("Play Title 0.50", Log);
        Assert.Equal(0.25f, Sound.GetSEVolume());
        // After 1.1 seconds the fade rectangle is fully clear.
        Run(1.1f);
        Assert.Equal(0f, Find<Image>("FadeRect").color.a);
    }

    [Fact]
    public void MenuLoadsTheChosenSceneAfterTheFadeExitQuitsAfterItAndCancelAtOnce()
    {
        Load("Scenes/Title");
        // One step down selects Config, which loads between 1.2 and 1.3 seconds after Submit.
        Press("Vertical=-1");
        Press("Submit");
        Assert.Contains("PlayOneShot Decide", Log);
        Run(1.2f);
        Assert.DoesNotContain("LoadScene Scenes/Config", Log);
        Run(0.1f);
        Assert.Contains("LoadScene Scenes/Config", Log);

        Load("Scenes/Title");
        // Three steps down reach the item that quits after the same fade; Cancel on the title
        // quits within one frame.
        for (int i = 0; i < 3; i++) Press("Vertical=-1");
        Press("Submit");
        Run(1.2f);
        Assert.False(Host.quit);
        Run(0.1f);
        Assert.True(Host.quit);

        Load("Scenes/Title");
        Run(0.02f, "Cancel");
        Assert.True(Host.quit);
    }

    [Fact]
    public void ConfigSlidersSetTheVolumesDecideSavesAndCancelKeepsThem()
    {
        File.Delete(iniPath);
        Load("Scenes/Title");
        Load("Scenes/Config");
        // Each Horizontal=-1 press lowers the selected volume from 1 to 0.9; the BGM source
        // follows, and an effect plays at the new level.
        Press("Horizontal=-1");
        Assert.Equal(0.9f, Sound.GetBGMVolume());
        Assert.Equal(0.9f, Field<AudioSource>(Sound, "bgmSource").volume);
        Press("Vertical=-1");
        Press("Horizontal=-1");
        Assert.Equal(0.9f, Sound.GetSEVolume());
        Assert.Matches(@"PlayOneShot \w+ 0\.90", Log);

        Press("Vertical=-1");
        // Submit writes both volumes with a period as the decimal mark, even in a comma culture.
        InCommaCulture(() => Press("Submit"));
        Assert.Equal("[sotd]\nBGM=0.9\nSE=0.9\n", File.ReadAllText(iniPath));

        // After the file is overwritten and the player cancels, the title still plays at 0.9, so
        // the volumes in memory win over the file.
        File.WriteAllText(iniPath, "[sotd]\nBGM=0.3\nSE=0.3\n");
        Press("Vertical=-1");
        Press("Submit");
        Run(1.5f);
        Assert.Contains("LoadScene Scenes/Title", Log);
        Assert.Contains("Play Title 0.90", Log);
        Assert.Equal(0.9f, Sound.GetSEVolume());
    }

    [Fact]
    public void CreditFadesBackToTheTitle()
    {
        Load("Scenes/Credit");
        Run(0.5f);
        Press("Submit");
        Run(0.9f);
        Assert.DoesNotContain("LoadScene Scenes/Title", Log);
        Run(0.2f);
        Assert.Contains("LoadScene Scenes/Title", Log);
    }

    [Fact]
    public void OneSoundManagerPlaysOneTrackFadesOutAndTurnsThroughTheEffectSources()
    {
        Load("Scenes/Title");
        SoundManager sound = Sound;
        Load("Scenes/Config");
        // The same SoundManager survives the load of Config, and the Config scene's track replaces
        // the title's.
        Assert.Same(sound, Sound);
        AudioSource bgm = Field<AudioSource>(sound, "bgmSource");
        Assert.Equal("Intermission", bgm.clip.name);
        Assert.Contains("Play Intermission", Log);

        // Stop fades the BGM to 0 within 1.1 seconds, and a new track restores the set volume at
        // once.
        sound.PlayBGM(BGMList.Stop);
        Run(1.1f);
        Assert.Equal(0f, bgm.volume);
        sound.PlayBGM(BGMList.GameOver);
        Assert.Equal(sound.GetBGMVolume(), bgm.volume);

        SEManager se = sound.GetComponent<SEManager>();
        AudioSource[] sources = Field<AudioSource[]>(se, "asrces");
        // SetSEVolume puts 0.5 on the sources, while new plays use 0.25; after CHNUM - 1 plays one
        // source still holds 0.5, and the next play reaches it, so the sources are used in turn.
        sound.SetSEVolume(0.5f);
        se.volume = 0.25f;
        for (int i = 1; i < SEManager.CHNUM; i++) sound.PlaySE(SEList.Hit);
        Assert.Single(sources, s => s.volume == 0.5f);
        sound.PlaySE(SEList.Hit);
        Assert.All(sources, s => Assert.Equal(0.25f, s.volume));
    }
}
