namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// The types of possible viewport background types
    /// </summary>
    public enum BackgroundTypes
    {
        /// <summary>A sky box.</summary>
        SkyBox1,
        
        /// <summary>An alternate sky box.</summary>
        SkyBox2,
        
        /// <summary>A navy viewport background.</summary>
        Navy,
        
        /// <summary>A black viewport background.</summary>
        Black,
        
        /// <summary>A white viewport background.</summary>
        White,

        /// <summary>A light blue viewport background.</summary>
        LightBlue,

        /// <summary>A grey viewport background.</summary>
        Grey,

        /// <summary>A green-grey viewport background.</summary>
        GreenGrey

    }
}
