// 曲の一覧: SoundManager.bgmClip の番号
public enum BGMList
{
    Stop = -1,
    Title,
    Intermission,
    NormalBattle,
    BossBattle,
    GameOver
}
