/*
 * Holds, as one value struct, the data drawn for the plant-care screen: view matrix, plant group
 * and instance, clouds, buttons, sparkle and drop vertex and index arrays with counts, lighting,
 * fade values, ladybug and pot states. Its constructor ignores its int argument, nulls the
 * references, zeroes the numbers and allocates the pots array, lighting info and ladybug.
 */
using UnityEngine;
using System;
using AssemblyCSharp;

namespace FlowerGarden
{
	internal struct PlantCareScreenRenderState
	{
		public Mat4 				m_worldToView;
		public PlantGroup 			m_pot;
		public PlantGroupInstance 	m_instance;
		public CountedArray<Cloud> 	m_clouds;
		public CountedArray<Button>	m_buttons;
		public CountedArray<Button>	m_modalButtons;
		
		// sparkles
		public int m_sparkleCount;
		public SparkleVertex[] m_sparkleVertices;
		public short[] m_sparkleIndices;
		// drops
		public int m_dropCount;
		public DropVertex[] m_dropVertices;
		public short[] m_dropIndices;

		public LightingInfo m_lightingInfo;
		
		public float m_dimValue;
		public float m_cameraOffset;
		public float m_backgroundBlendFactor;
		public float m_cloudsAlpha;
		public float m_moonAlpha;
		public float m_greenThumbPercentage;
		public float m_greenThumbGlow;
		public Ladybug m_ladybug;
		
		public bool m_drawClouds;
		public bool m_drawMoon;
		public PotState.Enum[]	m_pots;

		
		// constructor
		public PlantCareScreenRenderState( int parameterLess )
		{
			m_worldToView = new Mat4();
			m_pot = null;
			m_instance = null;
			m_clouds = null;
			m_buttons = null;
			m_modalButtons = null;
			m_sparkleCount = 0;
			m_sparkleVertices = null;
			m_sparkleIndices = null;
			m_dropCount = 0;
			m_dropVertices = null;
			m_dropIndices = null;
			m_dimValue = 0.0f;
			m_cameraOffset = 0.0f;
			m_drawClouds = false;
			m_drawMoon = false;
			m_backgroundBlendFactor = 0.0f;
			m_cloudsAlpha = 0.0f;
			m_moonAlpha = 0.0f;
			m_greenThumbPercentage = 0.0f;
			m_greenThumbGlow = 0.0f;
			// One entry per plant group in a garden; each entry starts at the enum's zero value
			// until set.
			m_pots = new PotState.Enum[FlowerGardenUtils.NrPlantGroupsPerGarden];
			m_lightingInfo = new LightingInfo( 0 );
			m_ladybug = new Ladybug();
		}
	};
}
