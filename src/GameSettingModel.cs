/*
 * Serializable holder for three player switches: music, sound effects and notifications.
 */
using System;

[Serializable]
public class GameSettingModel
{
    public bool Music { get; set; }
    public bool SoundFx { get; set; }
    public bool Notifications { get; set; }
}
