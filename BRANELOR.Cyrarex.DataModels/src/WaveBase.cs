using BRANELOR.Cyrarex.DataModels;

/// <summary>
/// Base of the wave wrappers: one wave definition of a known type that is sent to the native wave
/// library by WaveGenerator.SubmitData.
/// </summary>
abstract class WaveBase
{
    /// <param name="waveType">The type of wave this object describes.</param>
    protected WaveBase(WaveTypes waveType)
    {
    }

    /// <summary>
    /// Sends this wave to the native library as wave number waveIndex (one-based) and returns the
    /// native status, 0 for success. A wave type whose wrapper sends nothing succeeds.
    /// </summary>
    public virtual int MySendWaveDataToFortran(int waveIndex)
    {
        return 0;
    }
}
