/*
 * Enum marked Obsolete with two explicit values, so each use raises an obsolete warning at build
 * time.
 */
using System;

namespace AlviVio.Models
{
    [Obsolete("We hebben alleen nog maar dagboekingen")]
    public enum BoekingsTypeEnum
    {
        Dagboeking = 1,
        Periodeboeking = 2
    }
}
