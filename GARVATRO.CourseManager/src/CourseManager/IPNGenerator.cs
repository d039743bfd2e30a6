/*
 * Builds coaching training courses from fixed tables of program sections, one table for bikes and
 * one for cross-trainers. A profile index has the form category value * 10 + row.
 * coachingRandomizeChainSlot returns such indices, and coachingGenerateProgram decodes them. The
 * randomizer walks a 24-slot category chain and gives each slot a row of its category that has not
 * been used yet in the current round of ten. It caches the whole chain in static fields, keyed by
 * seed and chain type. The generator copies that profile's nine section slots, expands each
 * section into one course point per increment with a category-derived target pulse, and adds pause
 * points after each repetition. It sets the start power from the first section's category, and
 * lengths flagged by SCALED stretch with scaleFactor.
 */
using System;
using GARVATRO.Database;

namespace GARVATRO.CourseManager
{
	/// <summary>
	/// Instances hold the device flags and the per-device section tables. The chain cache is
	/// static, so every instance shares it and can overwrite it.
	/// </summary>
	public class IPNGenerator
	{
		#region Private Structures
		/// <summary>
		/// One step of a coaching profile. It runs repeatCount repetitions, and each repetition
		/// produces length working points at the category's target pulse, followed by pauseDuration
		/// pause points. A slot with repeatCount 0 yields nothing and only pads a profile out to
		/// nine slots.
		/// </summary>
		private struct sCoachingProgramSection
		{
			/// <summary>
			/// Repetition count in the low seven bits, 0 to 127. Bit 128 set means
			/// coachingGenerateProgram multiplies it by scaleFactor/100. Every table entry builds
			/// this with FIXED, so counts are taken as written.
			/// </summary>
			public int repeatCount;
			/// <summary>
			/// Working points per repetition, encoded like repeatCount. Every table entry uses
			/// SCALED here, so lengths always stretch or shrink with scaleFactor.
			/// </summary>
			public int length;
			/// <summary>
			/// Picks the target pulse of this section's points through coachingTargetPulse. For the
			/// first slot it also picks the course start power.
			/// </summary>
			public CoachCategory category;
			/// <summary>
			/// Lower cadence bound, copied onto each working point unless the generator was built
			/// for a treadmill.
			/// </summary>
			public int minRPM;
			/// <summary>
			/// Upper cadence bound, copied like minRPM. Pause points get 0 instead.
			/// </summary>
			public int maxRPM;
			/// <summary>
			/// Number of zero-pulse points appended after every repetition of the section. 0 adds
			/// none.
			/// </summary>
			public int pauseDuration;

			/// <summary>
			/// Padding constructor. With rc 0 the slot produces no points, whatever its other
			/// fields hold.
			/// </summary>
			public sCoachingProgramSection(int rc)
			{
				this.repeatCount = rc;
				this.length = 0;
				this.category = CoachCategory.CC_BASIC;
				this.minRPM = 0;
				this.maxRPM = 0;
				this.pauseDuration = 0;
			}

			/// <summary>
			/// Section without pause points.
			/// </summary>
			public sCoachingProgramSection(int rc, int l, CoachCategory c, int minR, int maxR)
			{
				this.repeatCount = rc;
				this.length = l;
				this.category = c;
				this.minRPM = minR;
				this.maxRPM = maxR;
				this.pauseDuration = 0;
			}

			/// <summary>
			/// Section followed by p pause points after each of its repetitions.
			/// </summary>
			public sCoachingProgramSection(int rc, int l, CoachCategory c, int minR, int maxR, int p)
			{
				this.repeatCount = rc;
				this.length = l;
				this.category = c;
				this.minRPM = minR;
				this.maxRPM = maxR;
				this.pauseDuration = p;
			}

		}
		#endregion

		#region IPN Program Definitions

		/// <summary>
		/// Slots per category chain. It sizes healthChain and performanceChain and bounds the loop
		/// that fills profileCache, which is declared with the same length of 24.
		/// </summary>
		private const Int32 COACHING_CHAIN_LENGTH = 24;
		/// <summary>
		/// Rows per category: the width of the second table dimension and the multiplier in the
		/// encoding category value * 10 + row. It is also the divisor in coachingTargetPulse, so
		/// changing it changes those pulse percentages too.
		/// </summary>
		private const Int32 COACHING_PROFILES_PER_CATEGORY = 10;
		private const Int32 MAX_SECTIONS = 9;

		/// <summary>
		/// Selects sectionListXTrainer instead of sectionListBike in coachingGenerateProgram.
		/// </summary>
		private bool _isCross;
		private GARVATRO.Database.User curUser;
		/// <summary>
		/// When set, cadence limits are left unset on every generated point, working or pause.
		/// </summary>
		private bool _isTreadmill;

		/// <summary>
		/// Category sequence used when chainType is 0. It holds only CC_LIBID (13 slots) and
		/// CC_BASIC (11 slots), so both categories use up their ten rows and start a fresh round of
		/// draws before the chain ends.
		/// </summary>
		private readonly CoachCategory[] healthChain = new CoachCategory[COACHING_CHAIN_LENGTH]{ CoachCategory.CC_LIBID, 
																								CoachCategory.CC_LIBID, 
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID, 
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
                                                                                                CoachCategory.CC_BASIC,
                                                                                                CoachCategory.CC_LIBID,
                                                                                                CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
                                                                                                CoachCategory.CC_LIBID,
																							  };

		/// <summary>
		/// Category sequence used for any nonzero chainType: 8 CC_BASIC, 10 CC_LIBID and 6 CC_SPEED
		/// slots. No category needs more than its ten rows, so no profile index repeats within this
		/// chain.
		/// </summary>
		private readonly CoachCategory[] performanceChain = new CoachCategory[COACHING_CHAIN_LENGTH]{ CoachCategory.CC_BASIC, 
																								CoachCategory.CC_BASIC, 
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC, 
																								CoachCategory.CC_SPEED,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_SPEED,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_SPEED,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_SPEED,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_SPEED,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_SPEED,
																								CoachCategory.CC_BASIC,
																								CoachCategory.CC_LIBID,
																								CoachCategory.CC_LIBID,
																							  };

		/// <summary>
		/// Bike sections indexed as [category value, row, slot]. coachingGenerateProgram indexes
		/// the first dimension with the integer value of the profile's category, and
		/// coachingRandomizeChainSlot produces that value with (int)cat. Only the third block,
		/// marked speed, contains CC_SPEED sections. Every entry here uses FIXED(1), so each
		/// section runs once, and padding slots are sCoachingProgramSection(0).
		/// </summary>
		private readonly sCoachingProgramSection[,,] sectionListBike = new sCoachingProgramSection[3, COACHING_PROFILES_PER_CATEGORY, 9]{
																   { 
																	   { new sCoachingProgramSection( FIXED(1), SCALED(60), CoachCategory.CC_BASIC, 60, 70 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(60), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),											
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 65 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 65 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 60, 70 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(40), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(4), CoachCategory.CC_LIBID, 70, 80, 1 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(4), CoachCategory.CC_LIBID, 70, 80, 1 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },											  

														   { new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },
																  },

																 {
																   { new sCoachingProgramSection( FIXED(1), SCALED(60), CoachCategory.CC_LIBID, 65, 75 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 70, 80 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 40, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 70, 80 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 70, 80 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 60, 70 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														    { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 70, 80 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
														    },

														    { new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 70, 80 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
														    },
												},

												  /* speed */
												{

													{ new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 70, 80 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

												    { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_SPEED, 80, 90 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 80, 90 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_SPEED, 80, 90 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 80, 90 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 80, 90 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
												      new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_SPEED, 80, 90 ),
												      new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

												    { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

												    { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 80, 90, 3 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 80, 90, 3 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },
												},												};

		/// <summary>
		/// Cross-trainer counterpart with the same [category value, row, slot] layout. Its cadence
		/// ranges top out at 70 where the bike table reaches 90. Several rows repeat a section with
		/// FIXED counts above 1. For example, row 7 of the third block runs a ten-increment speed
		/// section four times, with one pause point after each.
		/// </summary>
		private readonly sCoachingProgramSection[,,] sectionListXTrainer = new sCoachingProgramSection[3, COACHING_PROFILES_PER_CATEGORY, 9]{
																   { 
																	   { new sCoachingProgramSection( FIXED(1), SCALED(60), CoachCategory.CC_BASIC, 50, 60 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
															             new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 40, 45 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 50, 60 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 60, 65 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 40, 45 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 60, 65 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 40, 45 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 60, 65 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 50, 55 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 45 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 60, 65 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 65, 70 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(40), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(4), SCALED(10), CoachCategory.CC_BASIC, 45, 50, 1 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },											  

														   { new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 70 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },
																  },

																 {
																   { new sCoachingProgramSection( FIXED(1), SCALED(60), CoachCategory.CC_LIBID, 50, 55 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
															         new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 60, 65 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 45, 50 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 55, 60 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														   { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 50, 55 ),
															 new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
															 new sCoachingProgramSection( 0 ),
														   },

														    { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
														    },

														    { new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
															  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
															  new sCoachingProgramSection( 0 ),
														    },
												},

												  /* speed */
												{

													{ new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 55, 60 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

												    { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_SPEED, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(30), CoachCategory.CC_SPEED, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(40), CoachCategory.CC_SPEED, 60, 70 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

												    { new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(4), SCALED(10), CoachCategory.CC_SPEED, 60, 70, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

												    { new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(6), SCALED(5), CoachCategory.CC_SPEED, 60, 70, 1 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },

													{ new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( FIXED(2), SCALED(20), CoachCategory.CC_SPEED, 60, 70, 3 ),
													  new sCoachingProgramSection( FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
													  new sCoachingProgramSection( 0 ),
												    },
												},												};

		/// <summary>
		/// Stores the two device flags read by coachingGenerateProgram, plus the user. The section
		/// tables come from the field initializers, and the chain cache is built on first use, not
		/// here.
		/// </summary>
		public IPNGenerator(bool isCross, GARVATRO.Database.User user, bool isTreadmill)
		{
			_isCross = isCross;
			curUser = user;
			_isTreadmill = isTreadmill;
		}

		/// <summary>
		/// Turns a base pulse into an integer pulse band for a category; integer division truncates
		/// each bound. For baseRate 140, CC_LIBID gives 119 to 132, CC_BASIC 133 to 147 and
		/// CC_SPEED 148 to 161. The -1 and +1 keep neighbouring bands from sharing an edge value.
		/// An unlisted category returns 0 and 0.
		/// </summary>
		public void coachingScalePulseRate(int baseRate, CoachCategory cc, out int min, out int max)
		{
			// Out parameters must be assigned on every path, including the default case below.
			min = 0;
			max = 0;

			switch (cc)
			{
				case CoachCategory.CC_LIBID:
					// 855/1000 is 85.5 percent; scaling by 1000 keeps the half percent in integer
					// arithmetic.
					min = (int)(baseRate * 855) / 1000;
					max = (int)(baseRate * 95) / 100 - 1;
					break;

				case CoachCategory.CC_BASIC:
					min = (int)(baseRate * 95) / 100;
					max = (int)(baseRate * 105) / 100;
					break;

				case CoachCategory.CC_SPEED:
					// 1155/1000 is 115.5 percent, the same 14.5 percent distance above 100 that
					// the CC_LIBID lower bound sits below it.
					min = (int)(baseRate * 105) / 100 + 1;
					max = (int)(baseRate * 1155) / 1000;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Gives the single target pulse written to every working point of a section, truncated: 90
		/// percent of baseRate for CC_LIBID, baseRate itself for CC_BASIC and 110 percent for
		/// CC_SPEED. For 140 that is 126, 140 and 154, each inside the band coachingScalePulseRate
		/// gives for the same category. Any other category yields 0, the same pulse that pause
		/// points carry.
		/// </summary>
		public int coachingTargetPulse(int baseRate, CoachCategory cc)
		{
			switch (cc)
			{
				case CoachCategory.CC_LIBID:
					// Divides by COACHING_PROFILES_PER_CATEGORY, whose value 10 turns the factor 9
					// into 90 percent. Editing that constant would shift this pulse as well as the
					// table layout.
					return (int)(baseRate * 9) / COACHING_PROFILES_PER_CATEGORY;

				case CoachCategory.CC_BASIC:
					return baseRate;

				case CoachCategory.CC_SPEED:
					return (int)(baseRate * 11) / COACHING_PROFILES_PER_CATEGORY;

				default:
					return 0;
			}
		}

		/// <summary>
		/// Computes a course start power from the power reached at the training pulse: 75, 85 or 95
		/// percent by category, rounded to a multiple of 5. An unlisted category leaves sp at 0,
		/// which also rounds to 0.
		/// </summary>
		public int coachingStartPower(int powerAtTrainingPulse, CoachCategory cc)
		{
			int	sp = 0;

			switch (cc)
			{
				case CoachCategory.CC_LIBID:
					sp = powerAtTrainingPulse * 75 / 100;
					break;

				case CoachCategory.CC_BASIC:
					sp = powerAtTrainingPulse * 85 / 100;
					break;

				case CoachCategory.CC_SPEED:
					sp = powerAtTrainingPulse * 95 / 100;
					break;
			}

			// Rounds to the nearest multiple of 5 in integer arithmetic. Adding 2 before dividing
			// moves remainders 3 and 4 up and remainders 1 and 2 down. For example, 150 at
			// CC_BASIC gives 127, then 129/5 = 25, so 125. And 152 at CC_BASIC gives 129, then
			// 131/5 = 26, so 130.
			sp = ((sp + 2) / 5) * 5;

			return sp;
		}

		/// <summary>
		/// Profile indices for the 24 slots of the last built chain. The field is static, so every
		/// instance shares one cache, and only one seed and chain type are held at a time.
		/// </summary>
		private static Int32[] profileCache = new Int32[24];
		private static Int32 cacheSeed = 0;
		/// <summary>
		/// Chain type of the cached chain, compared exactly as passed. Two different nonzero types
		/// both read performanceChain, but alternating between them still rebuilds the cache each
		/// time.
		/// </summary>
		private static Int32 cacheType;

		/// <summary>
		/// Returns the profile index (category value * 10 + row, 0 to 29) for one slot of a 24-slot
		/// chain. The whole chain is built at once for a seed and chain type and then cached.
		/// Further calls with the same arguments only read the cache, and a given seed always
		/// yields the same chain. slotIndex must be 0 to 23; it is not checked.
		/// </summary>
		public int coachingRandomizeChainSlot(Int32 randomSeed, Int32 chainType, Int32 slotIndex)
		{
			// cacheSeed and cacheType start at 0, so without this mapping a first call with seed 0
			// and chain type 0 would match them and return the unfilled cache. Seeds 0 and 1
			// therefore produce the same chain.
			if (randomSeed == 0)
			{
				randomSeed = 1;
			}

			// Rebuilds only when the seed or chain type differs from the cached pair. A call from
			// any instance can trigger the rebuild or reuse the result.
			if ((randomSeed != cacheSeed) || (cacheType != chainType))
			{
				Int32 j;
				// These arrays are per category index. masterChainUsage is a bitmask of rows
				// already handed out in the current round, with bit r for row r, and
				// masterChainCategoryCount counts them. Both are indexed by (int)cat, so
				// CoachCategory values must lie in 0 to 2.
				Int32[] masterChainUsage = new Int32[3]{ 0, 0, 0 };
				Int32[] masterChainCategoryCount = new Int32[3]{ 0, 0, 0 };

				cacheSeed = randomSeed;
				cacheType = chainType;

				CoachCategory[] masterChain;
				int i;

				// Seeding System.Random makes the draws, and so the chain, reproducible for a
				// given seed.
				System.Random rnd = new System.Random(randomSeed);
				// chainType 0 selects healthChain; any other value selects performanceChain.
				masterChain = ((chainType == 0) ? healthChain : performanceChain);

				for (j = 0; j < 3; j++)
				{
					masterChainUsage[j] = 0;
					masterChainCategoryCount[j] = 0;
				}

				// Each slot takes the category the master chain prescribes and draws a row not yet
				// used in that category's current round.
				for (i = 0; i < COACHING_CHAIN_LENGTH; i++)
				{
					CoachCategory cat = masterChain[i];
					int shuffle = 0;

					// A category that has used all ten rows starts a new round, so its rows may
					// repeat, but only after each has appeared once. healthChain reaches this on
					// its 11th CC_BASIC slot and its 11th CC_LIBID slot.
					if (masterChainCategoryCount[(int)cat] == COACHING_PROFILES_PER_CATEGORY)
					{
						masterChainCategoryCount[(int)cat] = 0;
						masterChainUsage[(int)cat] = 0;
					}

					// With one row left, the choice is forced, so no random number is drawn. The
					// loop stops at the first clear bit, leaving j as that row.
					if (masterChainCategoryCount[(int)cat] == (COACHING_PROFILES_PER_CATEGORY - 1))
					{
						for (j = 0; j < COACHING_PROFILES_PER_CATEGORY; j++)
						{
							if ((masterChainUsage[(int)cat] & (1 << j)) == 0)
							{
								break;
							}
						}

						shuffle = j;
					}
					else
					{
						// Maps rnd.Next(), which lies in 0 to 0x7ffffffe, onto 0 to (free rows -
						// 1). It multiplies by that span and rounds to nearest by adding half of
						// 0x7fffffff. The long casts keep the product from overflowing. With 7
						// rows used the span is 2, so rnum is 0, 1 or 2, one value for each of the
						// 3 free rows.
						int rnum = (int)(((long)(rnd.Next()) * (long)(COACHING_PROFILES_PER_CATEGORY - masterChainCategoryCount[(int)cat] - 1) + 0x3fffffff) / 0x7fffffff);
						j = 0;
						shuffle = 0;

						// Walks rows in order, counting only unused ones with j, and stops on the
						// unused row whose position equals rnum. For example, with rows 0 and 2
						// used and rnum 3, the unused rows 1, 3, 4 and 5 get j values 0 to 3, so
						// shuffle ends as 5.
						for (; shuffle < COACHING_PROFILES_PER_CATEGORY; shuffle++)
						{
							if ((masterChainUsage[(int)cat] & (1 << (int)shuffle)) == 0)
							{
								if (j == rnum)
								{
									break;
								}

								j++;
							}
						}
					}

					// Marks the row used and counts it, so later slots of the same category cannot
					// draw it again until the round resets.
					masterChainUsage[(int)cat] |= (1 << shuffle);
					masterChainCategoryCount[(int)cat]++;
					// Encodes category and row as one index, which coachingGenerateProgram splits
					// again with / 10 and % 10. For example, category value 2 and row 7 give 27.
					profileCache[i] = (int)cat * COACHING_PROFILES_PER_CATEGORY + shuffle;
				}
			}

			// A slotIndex outside 0 to 23 throws here rather than wrapping.
			return profileCache[slotIndex];
		}

		/// <summary>
		/// Marks a table value as taken literally. It returns v unchanged, so v must stay below 128
		/// or the generator would read it as scaled.
		/// </summary>
		private static int FIXED(int v)
		{
			return v;
		}

		/// <summary>
		/// Sets bit 128 to flag a value for scaling by scaleFactor. The value itself must fit in
		/// the low seven bits, 0 to 127, because the generator masks with 127.
		/// </summary>
		private static int SCALED(int x)
		{
			return x | 128;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Builds a Course for one profile index, 0 to 29, as returned by
		/// coachingRandomizeChainSlot. Each working point carries the category's target pulse
		/// derived from basePulseRate. scaleFactor is a percentage applied to flagged lengths and
		/// counts, so 100 keeps the table values. powerAtTrainingPulse only sets the start power.
		/// An index outside 0 to 29 throws on the table lookup.
		/// </summary>
		public Course coachingGenerateProgram(int coachProfileIndex, int basePulseRate, int scaleFactor, int powerAtTrainingPulse)
        {
			Int32 i, j;
			// Local copy of the profile's nine slots. The elements are structs, so the tables
			// themselves are not changed by anything below.
			sCoachingProgramSection[] sectionList = new sCoachingProgramSection[9];

			// Integer division recovers the category from the index, the same value used as the
			// first table index below.
			CoachCategory cat = (CoachCategory)(coachProfileIndex / COACHING_PROFILES_PER_CATEGORY);

			// Only the cross-trainer flag picks the table; the treadmill flag plays no part in
			// this choice.
			if (_isCross)
			{
				for (i = 0; i < 9; i++)
				{
					sectionList[i] = sectionListXTrainer[(coachProfileIndex / COACHING_PROFILES_PER_CATEGORY), (coachProfileIndex % COACHING_PROFILES_PER_CATEGORY), i];
				}
			}
			else
			{
				for (i = 0; i < 9; i++)
				{
					sectionList[i] = sectionListBike[(coachProfileIndex / COACHING_PROFILES_PER_CATEGORY), (coachProfileIndex % COACHING_PROFILES_PER_CATEGORY), i];
				}
			}

            // Marks the result as a generated coaching course that is not customizable.
            Course newCourse = new Course();

            newCourse.IsIPNCourse = true;
			newCourse.CourseType = GARVATRO.Database.Common.CourseType.ctCoaching;
			newCourse.Customizable = false;

			// The name comes from the category encoded in the index, not from the sections. An
			// unlisted category leaves Name unassigned here.
			switch (cat)
			{
				case CoachCategory.CC_BASIC:
					newCourse.Name = "Grundlagentraining";
					break;

				case CoachCategory.CC_LIBID:
					newCourse.Name = "Fettstoffwechseltraining";
					break;

				case CoachCategory.CC_SPEED:
					newCourse.Name = "Tempotraining";
					break;
			}

			newCourse.Comment1 = Manager.IPN_COURSE_COMMENT;
			// Start power follows the first section's category rather than the course category.
			// Every speed row in both tables begins with a CC_LIBID section, so speed courses
			// start at 75 percent. For 160 that gives 120, which stays 120 after rounding.
			newCourse.HRCStartPower = coachingStartPower(powerAtTrainingPulse, sectionList[0].category);

			i = 0;
			// Carries the hundredths lost when scaled lengths are truncated, across sections and
			// repetitions. This keeps the total close to the exact scaled sum instead of losing up
			// to one point per section.
			Int32 fraction = 0;
			// All nine slots are visited. Padding slots add nothing because their repeat count is
			// 0, so a real section placed after a padding slot would still be emitted.
			for (j = 0; j < 9; j++)
			{
				int k;
				// Strips the scale flag to get the literal count.
				int repeatCount = sectionList[j].repeatCount & 127;

				if ((sectionList[j].repeatCount & 128) != 0)
				{
					// Scaled counts are truncated, so a count of 1 with scaleFactor below 100
					// becomes 0 and drops the section. No table entry sets this flag.
					repeatCount = ((repeatCount * scaleFactor) / 100);
				}

				// Each repetition emits the section's working points followed by its pause points,
				// so pauses fall between repetitions and also after the last one.
				for (k = 0; k < repeatCount; k++)
				{
					int numIncrements, l;
					int plus;

					// Masked length, used as is when the scale flag is clear.
					numIncrements = (sectionList[j].length & 127);

					if ((sectionList[j].length & 128) != 0)
					{
						// Example with scaleFactor 50: a length of 15 gives 750, so 7 points with
						// 50 carried. The next length of 15 gives 7 again but raises fraction to
						// 100, which adds an eighth point and resets it. In total, 30 table
						// increments yield 15 points.
						int extLength = numIncrements * scaleFactor;

						fraction += extLength % 100;

						numIncrements = extLength / 100;

						// fraction grows by less than 100 per step, so a single subtraction brings
						// it back below 100.
						if (fraction >= 100)
						{
							fraction -= 100;
							numIncrements++;
						}
					}

					// One course point per increment, all with the same pulse and cadence range.
					for (l = 0; l < numIncrements; l++)
					{
						CoursePoint tmp = new CoursePoint();

						tmp.Pulse = coachingTargetPulse(basePulseRate, sectionList[j].category);
						// Working and pause points share the step length of 60.0, so a course's
						// total is its point count times 60.0.
						tmp.StepLength = 60.0;

						// Treadmill courses get no cadence limits; whatever CoursePoint holds by
						// default stays in place.
						if (!_isTreadmill)
						{
							tmp.MinRPM = sectionList[j].minRPM;
							tmp.MaxRPM = sectionList[j].maxRPM;
						}

						newCourse.addPoint(tmp);
						i++;
					}

					// pauseDuration counts whole points. A value of 1 adds one zero-pulse point
					// per repetition, as in bike speed row 7, where four ten-point speed sections
					// each end in one pause point.
					for (plus = 0; plus < sectionList[j].pauseDuration; plus++)
					{
						CoursePoint tmpPause = new CoursePoint();

						// Pause points carry pulse 0 and, off treadmill, a cadence range of 0 to
						// 0.
						tmpPause.Pulse = 0;
						tmpPause.StepLength = 60.0;

						if (!_isTreadmill)
						{
							tmpPause.MinRPM = 0;
							tmpPause.MaxRPM = 0;
						}

						newCourse.addPoint(tmpPause);
						i++;
					}
				}
			}

            // Example: bike profile 27 at scaleFactor 100 yields 10 CC_LIBID points, then four
            // rounds of 10 CC_SPEED points each followed by one pause, then 10 CC_LIBID points, 64
            // points in all.
            return newCourse;
        } 
		#endregion
	}
}
