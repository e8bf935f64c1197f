/*
 * Gathers the Section components on direct children and keeps the union rectangle of the unlocked
 * ones' Boundaries. UnlockSection updates it. Start throws unless that union has nonzero width and
 * height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SectionsController : MonoBehaviour
{
	
	public IList<Section> sections;
	
	public IList<Section> Sections
	{
		get
		{
			if (sections != null)
				return sections;
			
			// Filled lazily on first access and cached; later-added children are not picked up.
			return sections = transform.OfType<Transform>().Where(t => t.GetComponent<Section>() != null).Select(t => t.GetComponent<Section>()).ToList();
		}
	}
	
	private Rect boundaries;
	
	public Rect Boundaries
	{
		get
		{
			// A default Rect is taken as not computed yet and triggers a rebuild.
			if (boundaries == default(Rect))
			{
				UpdateMainBoundaries();
			}
			
			return boundaries;
		}
	}
	
	// Use this for initialization
	private void Start()
	{
		UpdateMainBoundaries();

		if (Boundaries.width == 0 || Boundaries.height == 0)
			throw new Exception("At least one section must be unlocked.");
	}
	
	private void updateBoundaries(Section s)
	{
		Rect sectionBoundaries = s.Boundaries;
		
		// An empty accumulator takes the first section as is, so the origin is not forced into the
		// union.
		if (boundaries.width == 0 && boundaries.height == 0)
		{
			boundaries = sectionBoundaries;
		}
		else
		{
	 		// Example: (0,0)-(10,10) merged with (5,-5)-(20,8) gives (0,-5)-(20,10).
	 		boundaries.xMin = Mathf.Min(boundaries.xMin, sectionBoundaries.xMin);
	        boundaries.xMax = Mathf.Max(boundaries.xMax, sectionBoundaries.xMax);
	        boundaries.yMin = Mathf.Min(boundaries.yMin, sectionBoundaries.yMin);
	        boundaries.yMax = Mathf.Max(boundaries.yMax, sectionBoundaries.yMax);
		}
	}
	
	public void UnlockSection(int sectionId)
	{
		Section s = GetSection(sectionId);

		// Unknown ids are ignored.
		if (s == null) return;
		
		s.Locked = false;

		UpdateMainBoundaries();
	}
	
	public Section GetSection(int sectionId)
	{
		return Sections.FirstOrDefault(s => s.id == sectionId);
	}
	
	private void UpdateMainBoundaries()
	{
		// Rebuilt from scratch, so relocking a section would shrink the area on the next call.
		boundaries = default(Rect);
		foreach (Section s in Sections.Where(s => !s.locked))
			updateBoundaries(s);
	}
}
