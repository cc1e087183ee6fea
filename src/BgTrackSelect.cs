/*
 * Lets the player pick one of three music tracks, preview it through SoundManager, and save a clip
 * as a 16-bit PCM WAV file in the Documents folder. Saving first writes 44 zero bytes as a
 * placeholder header and appends the converted samples. It then seeks back and fills in the
 * header, whose sizes depend on the data already written. Input is disabled for the whole save and
 * re-enabled on success or failure. Any selection change first fades out a playing preview.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;

public class BgTrackSelect : MonoBehaviour
{
    public TextMeshProUGUI trackName;
    public SoundItem selectedSound;
    public bool soundSelected;
    public bool soundPlaying;
    public AudioClip track1;
    public AudioClip track2;
    public AudioClip track3;

    public GameObject playPressed;
    public GameObject saveToDisk;

    void OnEnable()
    {
        if(SoundManager.instance != null)
        {
            SoundManager.instance.StopAllSounds();
        }
    }

    void OnDisable()
    {
        if(SoundManager.instance != null)
        {
            SoundManager.instance.FadeOutSound(selectedSound, 0.5f);
            SoundManager.instance.FadeInSound(SoundItem.bg_cq_map_01, 0.5f, 1);
        }
        playPressed.SetActive(false);
    }

    /// <summary>
    /// Size of a canonical PCM WAV header: a 12-byte RIFF header, a 24-byte fmt chunk and an 8-byte
    /// data chunk header, exactly what WriteHeader writes.
    /// </summary>
    private const int HEADER_SIZE = 44;
    public void SaveToDisk(string name)
    {
        InputManager.instance.DisableInputs();
        string path = "";
        AudioClip item = null;

        // Backslashes are turned into forward slashes before the file name is appended.
        path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace(@"\", "/");
        // name must be track1, track2 or track3; each maps to a fixed file name and clip.
        if(name.Equals("track1"))
        {
            path = Path.Combine(path, "The Last Moment.wav");
            item = track1;
        }
        if (name.Equals("track2"))
        {
            path = Path.Combine(path, "Melody in the Air.wav");
            item = track2;
        }
        if (name.Equals("track3"))
        {
            path = Path.Combine(path, "Chill Time.wav");
            item = track3;
        }

        Debug.Log(path);

        try
        {
            using (var fileStream = CreateEmpty(path))
            {
                ConvertAndWrite(fileStream, item);
                // WriteHeader re-enables input and shows the saved panel; if writing fails, input
                // is re-enabled below.
                WriteHeader(fileStream, item);
            }
        }
        catch
        {
            InputManager.instance.EnableInputs();
            throw;
        }
        
    }

    private static FileStream CreateEmpty(string filepath)
    {
        // FileMode.Create replaces any existing file of the same name.
        var fileStream = new FileStream(filepath, FileMode.Create);
        byte emptyByte = new byte();

        for (int i = 0; i < HEADER_SIZE; i++) //preparing the header
        {
            fileStream.WriteByte(emptyByte);
        }

        return fileStream;
    }

    private void ConvertAndWrite(FileStream fileStream, AudioClip clip)
    {

        // Clip data is interleaved, so the buffer holds samples times channels floats; a 10 s
        // stereo clip at 44100 Hz gives 882,000 floats and 1,764,000 bytes.
        var samples = new float[clip.samples * clip.channels];

        clip.GetData(samples, 0);

        Int16[] intData = new Int16[samples.Length];
        //converting in 2 float[] steps to Int16[], //then Int16[] to Byte[]

        Byte[] bytesData = new Byte[samples.Length * 2];
        //bytesData array is twice the size of
        //dataSource array because a float converted in Int16 is 2 bytes.

        int rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            // Scales a sample in -1..1 to the Int16 range; the cast truncates toward zero, so 0.5
            // becomes 16383.
            intData[i] = (short)(samples[i] * rescaleFactor);
            Byte[] byteArr = new Byte[2];
            // BitConverter uses the machine's byte order; WAV stores little-endian values, which
            // match on little-endian machines.
            byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }

        fileStream.Write(bytesData, 0, bytesData.Length);
    }

    private void WriteHeader(FileStream fileStream, AudioClip clip)
    {

        var sampleRate = clip.frequency;
        var channels = clip.channels;
        var samples = clip.samples;

        // Must come after the data is written, because the sizes below use fileStream.Length.
        fileStream.Seek(0, SeekOrigin.Begin);

        Byte[] riff = Encoding.UTF8.GetBytes("RIFF");
        fileStream.Write(riff, 0, 4);

        // The RIFF size is the file length minus the 8 bytes of the RIFF id and this field; for
        // 1,764,000 data bytes it is 1,764,044 minus 8, or 1,764,036. GetBytes(long) gives 8
        // bytes, and only the first 4 are written.
        Byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
        fileStream.Write(chunkSize, 0, 4);

        Byte[] wave = Encoding.UTF8.GetBytes("WAVE");
        fileStream.Write(wave, 0, 4);

        Byte[] fmt = Encoding.UTF8.GetBytes("fmt ");
        fileStream.Write(fmt, 0, 4);

        // A fmt chunk length of 16 and an audio format of 1 describe plain PCM.
        Byte[] subChunk1 = BitConverter.GetBytes(16);
        fileStream.Write(subChunk1, 0, 4);

        UInt16 one = 1;

        Byte[] audioFormat = BitConverter.GetBytes(one);
        fileStream.Write(audioFormat, 0, 2);

        // channels is an int, so GetBytes yields 4 bytes, and the first 2 are written.
        Byte[] numChannels = BitConverter.GetBytes(channels);
        fileStream.Write(numChannels, 0, 2);

        Byte[] sampleRateBytes = BitConverter.GetBytes(sampleRate);
        fileStream.Write(sampleRateBytes, 0, 4);

        Byte[] byteRate = BitConverter.GetBytes(sampleRate * channels * 2);
        // sampleRate * bytesPerSample*number of channels, here 44100*2*2

        fileStream.Write(byteRate, 0, 4);

        // Bytes per sample frame: 2 per channel, so 4 for stereo.
        UInt16 blockAlign = (ushort)(channels * 2);
        fileStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

        UInt16 bps = 16;
        Byte[] bitsPerSample = BitConverter.GetBytes(bps);
        fileStream.Write(bitsPerSample, 0, 2);

        Byte[] datastring = Encoding.UTF8.GetBytes("data");
        fileStream.Write(datastring, 0, 4);

        // Data size in bytes, equal to the length written by ConvertAndWrite.
        Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
        fileStream.Write(subChunk2, 0, 4);

        // Closing here ends the write; the using block in SaveToDisk then disposes an already
        // closed stream, which FileStream allows.
        fileStream.Close();

        InputManager.instance.EnableInputs();
        saveToDisk.GetComponent<BgDownloadedToDisk>().ShowDialog();
    }

    /// <summary>
    /// Previewing needs a selected track; playPressed marks that playback is on.
    /// </summary>
    public void PlaySelectedSound()
    {
        if(soundSelected)
        {
            soundPlaying = true;
            SoundManager.instance.FadeInSound(selectedSound, 0.5f, 1);
            playPressed.SetActive(true);
        }
    }

    public void StopSelectedSound()
    {
        if(soundPlaying)
        {
            SoundManager.instance.FadeOutSound(selectedSound, 0.5f);
            playPressed.SetActive(false);
            soundPlaying = false;
        }
    }

    /// <summary>
    /// A playing preview is faded out first. Picking a different track then selects track one,
    /// while picking track one when it is already selected clears the selection. SelectTrackTwo and
    /// SelectTrackThree follow the same steps.
    /// </summary>
    public void SelectTrackOne(string name)
    {
        if (soundPlaying)
        {
            SoundManager.instance.FadeOutSound(selectedSound, 0.5f);
            soundPlaying = false;
            playPressed.SetActive(false);
        }
        if (selectedSound != SoundItem.musicclip_bg_cq_gameplay_01)
        {
            selectedSound = SoundItem.musicclip_bg_cq_gameplay_01;
            soundSelected = true;
            SelectTrack(name);
        }
        else
        {
            soundSelected = false;
            DeselectTrack();
        }
    }

    public void SelectTrackTwo(string name)
    {
        if (soundPlaying)
        {
            SoundManager.instance.FadeOutSound(selectedSound, 0.5f);
            soundPlaying = false;
            playPressed.SetActive(false);
        }
        if (selectedSound != SoundItem.musicclip_bg_cq_gameplay_02)
        {
            selectedSound = SoundItem.musicclip_bg_cq_gameplay_02;
            soundSelected = true;
            SelectTrack(name);
        }
        else
        {
            soundSelected = false;
            DeselectTrack();
        }
    }

    public void SelectTrackThree(string name)
    {
        if (soundPlaying)
        {
            SoundManager.instance.FadeOutSound(selectedSound, 0.5f);
            soundPlaying = false;
            playPressed.SetActive(false);
        }
        if (selectedSound != SoundItem.musicclip_bg_cq_gameplay_03)
        {
            selectedSound = SoundItem.musicclip_bg_cq_gameplay_03;
            soundSelected = true;
            SelectTrack(name);
        }
        else
        {
            soundSelected = false;
            DeselectTrack();
        }
    }

    public void SelectTrack(string name)
    {
        trackName.SetText(name, true);
    }

    public void DeselectTrack()
    {
        // DeselectTrack uses fxFirst as the no-selection value; since it is none of the three
        // tracks, the next SelectTrack call selects again.
        selectedSound = SoundItem.fxFirst;
        trackName.SetText("", true);
    }

    public void ButtonClickSound()
    {
        SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
    }
}
