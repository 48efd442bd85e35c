// The boot scene's music: the music manager's players, one a track, each with its clips (blank placeholders named
// after the track, as missing sound is); and the buttons that carry a sound: a tap on the button (press of the
// handler wired to it) plays its sound, then calls the handler, as the button's click event does in the scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static Player.GameScene;

namespace Player
{
    public static class AudioScenes
    {
        // The handlers wired to a sounding button in the scenes: (component, handler) -> the button
        private static readonly Dictionary<(Component, string), DKCButton> s_wired = new Dictionary<(Component, string), DKCButton>();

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
            DKCButton button = go.GetComponent<DKCButton>();
            MethodInfo method = target.GetType().GetMethod(handler, Type.EmptyTypes);
            button.OnClick.AddListener(position => method.Invoke(target, null));
            s_wired[(target, handler)] = button;
            return button;
        }

        /// <summary>Taps the active button wired to the handler, if there is one: true when it was tapped.</summary>
        public static bool TapWiredButton(Component target, string handler)
        {
            if (s_wired.TryGetValue((target, handler), out DKCButton button) && button != null && button.isActiveAndEnabled)
            {
                button.Click();
                return true;
            }
            return false;
        }
    }
}
