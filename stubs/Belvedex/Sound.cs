// Stand-in for the Belvedex sound device (Belvedex.Sound): reads the file as the device would,
// plays nothing, and is never left playing.
using Belvedex.System;

namespace Belvedex.Sound {
    public class Sound {
        byte[] data;

        public float Volume { get; set; }

        public bool Loaded {
            get { return data != null; }
        }

        public void Load(string path) {
            data = FileSys.Read(path);
        }

        public void Load(string path, int loops) {
            Load(path);
        }

        public void Play() {
        }

        public void PlayFade(int ms) {
        }

        public void Stop() {
        }

        public void Release() {
            data = null;
        }

        public bool IsPlaying() {
            return false;
        }

        public static void StopAll() {
        }

        public static void FadeMusic(int ms) {
        }

        public static void StopMusic() {
        }
    }
}
