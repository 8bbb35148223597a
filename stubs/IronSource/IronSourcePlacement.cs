// Stand-in for the ironSource mediation SDK (IronSourcePlacement): the placement passed with a reward event.
public class IronSourcePlacement
{
}
