/*
 * Keeps things in the order they were added and finds them by a linear scan. Each lookup returns
 * the first match, or null if nothing matches. printString wraps the printString output of each
 * thing in thingtable tags.
 */
using System.Collections.Generic;

public class ThingTable
{
	public List<Thing> m_things;
	
	public ThingTable()
	{
		m_things = new List<Thing>();
	}
	
	public void addThing(Thing thing)
	{
		m_things.Add(thing);
	}

	/// <summary>
	/// Only the first thing flagged for manual control is returned. Any later flagged things are
	/// never reached.
	/// </summary>
	public Thing getManuallyControlledThing()
	{
		for(int i=0; i<m_things.Count; i++)
		{
			if(m_things[i].m_ismanualcontrol)
			{
				return m_things[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// IDs are not checked for uniqueness, so a duplicate ID always resolves to the earlier thing.
	/// </summary>
	public Thing getThingWithID(int thingID)
	{ 
		for(int i=0; i<m_things.Count; i++)
		{
			if(m_things[i].m_thingID == thingID)
			{
				return m_things[i];
			}
		}
			
		return null;
	}
	
	public string printString()
	{
		string s = "   <thingtable>\n"; 
		
		for(int i=0; i<m_things.Count; i++)
		{
			Thing t = m_things[i];
			s += t.printString();
		}
		
		s+="   </thingtable>\n";
		
		return s;
	}
}
