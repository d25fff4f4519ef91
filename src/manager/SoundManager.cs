/*
 * Plays music and sound effects loaded from Resources and caches each loaded clip by name. The
 * clip caches are static, so they outlive ClearInstance. A failed load is not cached, so it is
 * retried on the next request. The music and sound switches come from PreferenceManager, where 0
 * means off, and muting applies to a fixed set of audio sources on the main camera's GameScene.
 * loadSounds fills the sound cache with a preset list ahead of first use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace manager
{
    public class SoundManager
    {
        private static string sound1 = "bgBirdSound";
        private static string sound2 = "chktz";
        private static string sound3 = "clean";
        private static string sound4 = "Click";
        private static string sound5 = "Coin";
        private static string sound6 = "CreepySounds";
        private static string sound7 = "frightenSound";
        private static string sound8 = "eggHatchSound";

        /// <summary>
        /// Keyed by clip name without the folder, and shared across instances.
        /// </summary>
        private static Dictionary<string, AudioClip> musicMap = new Dictionary<string, AudioClip>();
        private static Dictionary<string, AudioClip> soundMap = new Dictionary<string, AudioClip>();

        private static string musicPath = "Music/";
        private static string soundPath = "Sounds/";

        public int muteMuisc { get; set; }

        public int muteSound { get; set; }

        private AudioSource currentMusic;

        private string getMusicFilePath(string musicName)
        {
            return musicPath + musicName;
        }

        private string getSoundFilePath(string soundName)
        {
            return soundPath + soundName;
        }

        private static SoundManager instance;

        private GameScene gameScene;
        private bool isLoaded = false;

        private List<string> preloadSounds = new List<string>();

        /// <summary>
        /// Needs Camera.main to exist with a GameScene component when the instance is first
        /// created.
        /// </summary>
        private SoundManager()
        {
            preloadSounds.Add(sound1);
            preloadSounds.Add(sound2);
            preloadSounds.Add(sound3);
            preloadSounds.Add(sound4);
            preloadSounds.Add(sound5);
            preloadSounds.Add(sound6);
            preloadSounds.Add(sound7);
            preloadSounds.Add(sound8);

            gameScene = Camera.main.GetComponent<GameScene>();
        }

        public static SoundManager getInstance()
        {
            if (instance == null)
            {
                instance = new SoundManager();
            }

            return instance;
        }

        public static void ClearInstance()
        {
            instance = null;
        }

        /// <summary>
        /// Stops and clears whatever was playing first, even if the new source is null or the clip
        /// fails to load; in those cases nothing plays.
        /// </summary>
        public void playMusic(string musicName, AudioSource source)
        {
            if (currentMusic != null && currentMusic.clip != null)
            {
                currentMusic.Stop();
                currentMusic.clip = null;
            }

            if (source == null)
            {
                return;
            }

            currentMusic = source;
        
            AudioClip music = null;
            musicMap.TryGetValue(musicName, out music);
        
            if (music == null)
            {
                // Looked up under Music/. A missing resource returns early without caching, so the
                // next call tries to load it again.
                music = (AudioClip)Resources.Load(getMusicFilePath(musicName));
            
                if (music == null)
                    return;
            
                musicMap.Add(musicName, music);
            }
        
            currentMusic.clip = music;

            // Only mutes when music is off; a source muted earlier is not unmuted here.
            if (PreferenceManager.getInstance().GetMusic() == 0)
            {
                currentMusic.mute = true;
            }
            currentMusic.Play();
        }
    
        /// <summary>
        /// Plays the named clip on the given source, loading it from Sounds/ on first use.
        /// </summary>
        public void playSound(string soundName, AudioSource source)
        {
            if (source == null)
            {				
                return;
            }
        
            AudioClip sound = null;
            soundMap.TryGetValue(soundName, out sound);

            if (sound == null)
            {
                sound = (AudioClip)Resources.Load(getSoundFilePath(soundName));
       
                if (sound == null)
                    return;
            
                soundMap.Add(soundName, sound);
            }
        
            source.clip = sound;

            // When sounds are off, the five scene sound sources are muted. The source passed in is
            // silenced only if it is one of them.
            if (PreferenceManager.getInstance().GetSound() == 0)
            {
                MuteSounds();
            }
            source.Play();
        }
    
        /// <summary>
        /// Runs once per instance. The indexer overwrites existing entries, so names already cached
        /// by playSound do not throw, and a missing resource is stored as null.
        /// </summary>
        public void loadSounds()
        {
            if (!isLoaded)
            {
                for (int i = 0; i < preloadSounds.Count; i++)
                {
                    AudioClip sound = (AudioClip)Resources.Load(getSoundFilePath(preloadSounds[i]));
                    soundMap[preloadSounds[i]] = sound;
                }
                isLoaded = true;
            }
        }
        
        /// <summary>
        /// Fetches GameScene from the main camera each time, so it acts on the current scene's
        /// sources rather than those found at construction.
        /// </summary>
        public void MuteSounds()
        {
            gameScene = Camera.main.GetComponent<GameScene>();
            gameScene.birdSoundSource.mute = true;
            gameScene.clickSoundSource.mute = true;
            gameScene.cleanSoundSource.mute = true;
            gameScene.eggHatchSoundSource.mute = true;
            gameScene.wheelSource.mute = true;
        }
        
        public void UnMuteSounds()
        {
            gameScene = Camera.main.GetComponent<GameScene>();
            gameScene.birdSoundSource.mute = false;
            gameScene.clickSoundSource.mute = false;
            gameScene.cleanSoundSource.mute = false;
            gameScene.eggHatchSoundSource.mute = false;
            gameScene.wheelSource.mute = false;
        }
    }
}
