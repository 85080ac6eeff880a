namespace CyriRen
{
    using SlimDX.Multimedia;
    using SlimDX.XAudio2;
    using System.IO;

    internal class SoundSystem : CyriRenObject
    {
        // XAudio2 Jump Start:
        // http://www.gamedev.net/community/forums/topic.asp?topic_id=515552

        private const int ResourceTypeMissing = 65535;

        private byte WaveIndex;
        private Universe Universe;
        private XAudio2 device;
        private MasteringVoice masteringVoice;
        /// <summary>
        /// Slots are indexed by a byte, so 256 entries cover every handle PlaySound can return;
        /// slot 0 is never filled.
        /// </summary>
        private SourceVoice[] Waves = new SourceVoice[256];

        public SoundSystem(Universe U)
        {
            Universe = U;

            device = new XAudio2();
            masteringVoice = new MasteringVoice(device);
        }

        public byte PlaySound(string FileName)
        {
            // Handles wrap from 255 back to 1, skipping 0 so that 0 can mean failure; a wrapped
            // handle disposes of the voice stored in that slot and replaces it.
            WaveIndex++;
            if (WaveIndex == 0)
                WaveIndex = 1;

            WaveStream fileRaw = SoundFromPackage(FileName);
            // A missing or unreadable sound returns 0, which StopSound treats as an empty slot.
            if (fileRaw == null)
                return 0;

            AudioBuffer aBuffer = new AudioBuffer();
            aBuffer.AudioData = fileRaw;
            aBuffer.AudioBytes = (int)fileRaw.Length;
            // EndOfStream marks this buffer as the last one, so the voice plays the file once and
            // does not wait for more data.
            aBuffer.Flags = BufferFlags.EndOfStream;

            if (Waves[WaveIndex] != null)
                Waves[WaveIndex].Dispose();
            Waves[WaveIndex] = new SourceVoice(device, fileRaw.Format);
            Waves[WaveIndex].SubmitSourceBuffer(aBuffer);
            // The voice has read the data at submit, so the sound's stream is released now.
            fileRaw.Close();
            Waves[WaveIndex].Start();
            return WaveIndex;
        }

        public void StopSound(byte Index)
        {
            if (Waves[Index] != null)
                Waves[Index].Stop();
        }

        public override void Destroy()
        {
            Universe = null;
            // Disposing the device is the only voice cleanup here; the source and mastering voices
            // are never disposed one by one.
            device.Dispose();
            device = null;
        }

        private WaveStream SoundFromPackage(string ResourceName)
        {
            Resource Res = new Resource(ResourceName);
            if (Res.Type == ResourceTypeMissing)
            {
                Log("Warning: Failed to load Sound " + ResourceName + " from package");
                return null;
            }

            WaveStream soundOutput;
            try
            {
                // Rewinds first, because the resource stream may not be at its start when it is
                // handed over.
                Res.Data.Seek(0, SeekOrigin.Begin);
                // The WaveStream reads from the resource's data, which stays open until PlaySound has
                // submitted it.
                soundOutput = new WaveStream(Res.Data);
            }
            catch
            {
                Res.Close();
                Log("Warning: Failed to process sound " + ResourceName);
                return null;
            }
            return soundOutput;
        }
    }
}
