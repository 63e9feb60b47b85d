/// <summary>
/// Holds shared static role names and app_data XML paths. AutidRole lists two role names joined by
/// a semicolon.
/// </summary>
public class BookConst
{
    public BookConst()
    {
    }
    public static string Admin = "administrators";
    public static string AutidRole = "administrators;audit";
    public static string Other1Xmlpath = "~/app_data/other1.xml";
    public static string Other2Xmlpath = "~/app_data/other2.xml";
    public static string Adpath = "~/app_data/ad.xml";
    public static string Emailpath = "~/app_data/email.xml";
}
