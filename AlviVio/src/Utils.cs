// ReSharper disable once CheckNamespace

public enum SchemaTypesEnum { f, r, z, o };

/// <summary>
/// The values are explicit and not contiguous (there is no 2), so they cannot serve as indexes.
/// </summary>
public enum PermissionTypes { Notificaties = 1, Camera = 3, Fotobibliotheek = 4 };
 
public enum AppPageEnum
{
    Login, Dossier, Werknemers, Werkgevers, Instellingen, Gegevens, 
    WerknemerTijdregistratie, WerkgeverTijdregistratie, LoonPortaalSettings, Afmelden,
    /// <summary>
    /// Set far apart from the page values 0 to 9 so it stays distinct from every page listed.
    /// </summary>
    DO_NOT_AUTO_LOGOUT_RIGHT_NOW = 99999
};

public enum DossierTypesEnum
{
    Eigen  = 0, Werknemer = 1, Werkgever = 2
};
   
public enum InlogfoutEnum
{
    GeenVerbinding, GeenGegevens, VerkeerdeGegevens, 
    TweeFactorAuthenticatie, VerkeerdePincode, TeKortePincode, TijdelijkGeblokkeerd, 
    GeenFaceIDMatch 
}

public enum DagVanDeWeekEnum
{
    /// <summary>
    /// Numbering starts at 1, so Maandag is 1 and Zondag 7, unlike System.DayOfWeek where Sunday is
    /// 0.
    /// </summary>
    Maandag = 1, Dinsdag, Woensdag, Donderdag, Vrijdag, Zaterdag, Zondag
}

/// <summary>
/// Ordered from the finest unit to the coarsest, with values 0 to 6.
/// </summary>
public enum DateTimeComparisonLevel
{
    Millisecond,
    Second,
    Minute,
    Hour,
    Day,
    Month,
    Year
}
