// The boot scene's music: the music manager's players, one a track, each with its clips (blank placeholders named
// after the track, as missing sound is); and the buttons that carry a sound: a tap on the button (press of the
// handler wired to it) plays its sound, then calls the handler, as the button's click event does in the scene.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Player.GameScene;

namespace Player
{
    public static class AudioScenes
    {
        public static void ConfigureMusic(MusicManager manager)
        {
            foreach (MusicKey key in Enum.GetValues(typeof(MusicKey)))
            {
                if (key == MusicKey.NotPlaying)
                {
                    continue;
                }
                Type playerType = key == MusicKey.Dungeon ? typeof(DungeonMusicPlayer) : typeof(MusicPlayer);
                var player = (MusicPlayer)Engine.AddChild(manager.gameObject, "Music_" + key, playerType).GetComponent(playerType);
                Rename(Get<AudioSource>(player, "m_source"), "Music_" + key);
                player.Data.Key = key;
                player.Data.ClipList = new List<AudioDatabase.ClipPair>
                {
                    new AudioDatabase.ClipPair { Clip = Resources.Load<AudioClip>("Audio/Music_" + key) }
                };
            }
        }

        // A button with its tap sound, wired to the component's handler
        public static DKCButton SoundingButton(GameObject parent, string name, Component target, string handler)
        {
            GameObject go = Engine.AddChild(parent, name, typeof(DKCButton), typeof(ButtonSoundTrigger));
            return WiredButton.Wire(go, target, handler).GetComponent<DKCButton>();
        }
    }
}
