/// <summary>
/// A paddle steamer's smoke colour and paddle wheel sizes, used for its smoke and paddle wakes.
/// </summary>
public class ShipAttributes
{
	public string m_smokecolour = "grey";
	public double m_bladewidth;
	public double m_wheelradius;
}
