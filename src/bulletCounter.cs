using FMODUnity;

/// <summary>
/// Counts the bullets in play for the music: enemies and weapons add, deaths take away, and the
/// count drives the FMOD global parameter "NumberOfBullets". Level ends and deaths zero it.
/// </summary>
public static class bulletCounter
{
    public const string PARAMETER_NAME = "NumberOfBullets";

    public static int numberOfBullets;

    /// <summary>
    /// Adds _amount (negative to remove), never going below 0, and sends the new count to FMOD.
    /// </summary>
    public static void addBullets(int _amount)
    {
        numberOfBullets += _amount;
        if (numberOfBullets < 0)
        {
            numberOfBullets = 0;
        }
        RuntimeManager.StudioSystem.setParameterByName(PARAMETER_NAME, numberOfBullets);
    }
}
