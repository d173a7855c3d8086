/*
 * Holds the game's sound effects and songs in two alias-keyed dictionaries on one static instance,
 * which Initialize creates and registers as a game component. Callers load assets with LoadSound
 * or LoadSong. They then play, stop, pause or resume them by alias through static methods, and
 * each of these reaches the banks through that one instance. Each alias owns a single
 * SoundEffectInstance, so looping and volume set in one call carry over to later plays. Mute only
 * blocks starting sounds and music; it does not stop anything already playing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace DSolitaire
{
    public class AudioManager : GameComponent
    {
        #region Singleton Implementation.
        // static fields
        static AudioManager audioManager = null;

        // private constructor
        AudioManager(Game game) : base(game)
        {
        }       
        #endregion

        /// <summary>
        /// Prefix joined to every content name, so LoadSound("Shot", ...) loads the asset
        /// Sounds/Shot.
        /// </summary>
        static readonly string soundAssetLocation = "Sounds/";

        // dictionary containing the sound effects that are loaded
        Dictionary<string, SoundEffectInstance> soundBank;

        Dictionary<string, Song> musicBank;

        // static factory method for the singleton
        public static void Initialize(Game game)
        {
            // create the singleton
            audioManager = new AudioManager(game);
            audioManager.soundBank = new Dictionary<string, SoundEffectInstance>();
            audioManager.musicBank = new Dictionary<string, Song>();

            // add it to the list of game components.  this causes
            // the Initialize/LoadContent/UnloadContent/Update methods
            // to be called for this object.
            game.Components.Add(audioManager);
        }

        public static void LoadSound(string contentName, string alias)
        {
            SoundEffect snd = audioManager.Game.Content.Load<SoundEffect>(soundAssetLocation + contentName);
            SoundEffectInstance inst = snd.CreateInstance();

            // The asset is loaded and an instance created even when the alias already exists. In
            // that case the new instance is not stored, so the first load of an alias wins.
            if (!audioManager.soundBank.ContainsKey(alias))
                audioManager.soundBank.Add(alias, inst);
        }

        public static void LoadSong(string contentName, string alias)
        {
            Song song = audioManager.Game.Content.Load<Song>(soundAssetLocation + contentName);
            // A duplicate alias keeps the song first stored under it.
            if (!audioManager.musicBank.ContainsKey(alias))
                audioManager.musicBank.Add(alias, song);
        }

        public static void LoadSounds()
        {
            // Aliases match the asset names, so PlaySound("Won") plays Sounds/Won.
            LoadSound("MenuSmall", "MenuSmall");
            LoadSound("Wrong", "Wrong");
            LoadSound("Shot", "Shot");
            LoadSound("Lost", "Lost");
            LoadSound("Won", "Won");
        }

        public static void LoadMusic()
        {
        }

        // indexer to get the sound
        public SoundEffectInstance this[string soundName]
        {
            // Reads the singleton's bank rather than this object's own, and returns null for an
            // unknown name instead of throwing.
            get
            {
                if (audioManager.soundBank.ContainsKey(soundName))
                    return audioManager.soundBank[soundName];
                else
                    return null;
            }
        }

        public static void PlaySound(string soundName)
        {
            // Unknown names are ignored without error, as in the other play and stop methods.
            if (Mute) return;

            if (audioManager.soundBank.ContainsKey(soundName))
                audioManager.soundBank[soundName].Play();
        }

        public static void PlaySound(string soundName, bool isLooped)
        {
            if (Mute) return;

            if (audioManager.soundBank.ContainsKey(soundName))
            {
                // IsLooped is written only when it differs from the requested value. The setting
                // stays on the shared instance for later plays.
                if (audioManager.soundBank[soundName].IsLooped != isLooped)
                    audioManager.soundBank[soundName].IsLooped = isLooped;
                audioManager.soundBank[soundName].Play();
            }           
        }

        public static void PlaySound(string soundName, bool isLooped, float volume)
        {
            if (Mute) return;

            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.soundBank[soundName].IsLooped != isLooped)
                    audioManager.soundBank[soundName].IsLooped = isLooped;
                // Volume is stored on the shared instance, so a later PlaySound(name) without a
                // volume plays at this level too.
                audioManager.soundBank[soundName].Volume = volume;
                audioManager.soundBank[soundName].Play();
            }           
        }

        public static void StopSound(string soundName)
        {
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                audioManager.soundBank[soundName].Stop();
            }
        }

        public static void StopSounds()
        {            
            foreach (SoundEffectInstance sound in audioManager.soundBank.Values)
            {
                // Instances that are already stopped are skipped.
                if (sound.State != SoundState.Stopped)
                    sound.Stop();
            }
        }

        public static void PauseResumeSounds(bool resumeSounds)
        {
            // Picks which instances to act on. Resuming targets Paused ones and calls Resume,
            // while pausing targets Playing ones and calls Pause. For example, with one playing
            // and one paused sound, PauseResumeSounds(false) pauses the first and leaves the
            // second as it is.
            SoundState state = resumeSounds ? SoundState.Paused : SoundState.Playing;

            foreach (SoundEffectInstance sound in audioManager.soundBank.Values )
            {
                if (sound.State == state)
                {
                    if (resumeSounds)
                        sound.Resume();
                    else
                        sound.Pause();
                }
            }             
        }

        // sets the music enabled/disabled state to the corresponding argument.
        // it is global across the game.
        public static bool Mute
        {
            // Static auto-property, false until set; only the play methods read it.
            get;
            set;
        }

        public static void PlayMusic(string musicSoundName)
        {
            if (Mute) return;

            if (audioManager.musicBank.ContainsKey(musicSoundName))
            {
                // Any song already playing or paused is stopped before the new one starts.
                if (MediaPlayer.State != MediaState.Stopped)
                    MediaPlayer.Stop();

                // Songs repeat until StopMusic or another PlayMusic call stops them.
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(audioManager.musicBank[musicSoundName]);
            }
        }

        public static void StopMusic()
        {
            // Does not read the singleton, so it works before Initialize.
            if (MediaPlayer.State != MediaState.Stopped)
                MediaPlayer.Stop();
        }

        public static AudioManager Instance
        {
            get
            {
                return audioManager;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even if disposing an instance throws.
            try
            {
                if (disposing)
                {
                    foreach (KeyValuePair<string, SoundEffectInstance> inst in soundBank)
                    {
                        inst.Value.Dispose();
                    }

                    soundBank.Clear(); 
                    // After this, the sound methods would dereference a null bank, so they must
                    // not be used once the component is disposed.
                    soundBank = null;
                    
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
