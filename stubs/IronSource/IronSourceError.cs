// Stand-in for the ironSource mediation SDK (IronSourceError): the error passed with a failed ad event.
public class IronSourceError
{
}
