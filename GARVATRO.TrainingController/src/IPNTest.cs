/*
 * Builds a stepped heart-rate test course, scores a recorded training against it, and turns the
 * scores into coaching courses. generateCourse lays out up to five steps of rising target load for
 * the current device. evaluateTest reads a Training against that course to interpolate the power
 * at the training pulse and map it to a per-mille class and a new pulse.
 * coachingRandomizeChainSlot picks a category*10+profile index for each of 24 chain slots, and
 * coachingGenerateProgram expands such an index from the bike or cross-trainer section table into
 * per-minute course points. The slot picks live in static fields, so all instances share one cache
 * keyed by seed and chain type.
 */
using System;
using System.Collections.Generic;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.Device;
using GARVATRO.CourseManager;

using WMGeo;

namespace GARVATRO.TrainingController
{
	/// <summary>
	/// Each instance is bound to one device, one user and one test name given at construction. The
	/// tables and chains are per instance, but the chain-slot cache is static and shared by every
	/// instance.
	/// </summary>
	public class IPNTest
	{
        /// <summary>
        /// Holds the 24 profile picks made by the last rebuild in coachingRandomizeChainSlot; each
        /// entry is category * 10 + profile index within the category.
        /// </summary>
        static int[] profileCache = new int[24];
        /// <summary>
        /// Key of the cached picks; cacheSeed starts at 0, and a seed of 0 is mapped to 1 before
        /// the check, so the first call always rebuilds the cache.
        /// </summary>
        static int cacheSeed = 0, cacheType;

        /// <summary>
        /// One block of a coaching program: repeatCount times, emit length work points followed by
        /// pauseDuration pause points. In repeatCount and length the low 7 bits hold the value and
        /// bit 0x80 asks for scaling by the caller's scaleFactor percentage.
        /// </summary>
        struct sCoachingProgramSection
		{
			/// <summary>
			/// Low 7 bits are the repeat count, so at most 127; 0 makes the whole section produce
			/// no points.
			/// </summary>
			public int repeatCount;
			/// <summary>
			/// Number of work points per repeat, low 7 bits only; the tables mark every length with
			/// SCALED, so each one is stretched by scaleFactor.
			/// </summary>
			public int length;
			/// <summary>
			/// Selects the target pulse of each work point through coachingTargetPulse, and for the
			/// first section also the start power.
			/// </summary>
			public CoachCategory category;
			/// <summary>
			/// minRPM and maxRPM are copied unchanged onto every work point of the section; pause
			/// points get 0 for both.
			/// </summary>
			public int minRPM;
			public int maxRPM;
			/// <summary>
			/// Count of zero-pulse points appended after each repeat's work points; 0 means no
			/// pause.
			/// </summary>
			public int pauseDuration;

			/// <summary>
			/// Empty-slot constructor: called with 0 it gives repeatCount 0, which pads a profile
			/// to MAX_SECTIONS without adding points.
			/// </summary>
			public sCoachingProgramSection (int rc) {
				repeatCount = rc;
				length = 0;
				category = CoachCategory.CC_BASIC;
				minRPM = 0;
				maxRPM = 0;
				pauseDuration = 0;
			}

			public sCoachingProgramSection (int rc, int l, CoachCategory c, int minR, int maxR) {
				repeatCount = rc;
				length = l;
				category = c;
				minRPM = minR;
				maxRPM = maxR;
				pauseDuration = 0;
			}

			/// <summary>
			/// Same as the five-argument form plus a pause length; the tables use 1 or 3.
			/// </summary>
			public sCoachingProgramSection (int rc, int l, CoachCategory c, int minR, int maxR, int p) {
				repeatCount = rc;
				length = l;
				category = c;
				minRPM = minR;
				maxRPM = maxR;
				pauseDuration = p;
			}
		};

        /// <summary>
        /// Number of load steps in the fitness test course; the treadmill path may add fewer if no
        /// speed/pitch pair is found.
        /// </summary>
        private const int FITNESSTEST_STEPS = 5;
		/// <summary>
		/// Must match the length of healthChain, performanceChain and profileCache, all 24.
		/// </summary>
		private const int COACHING_CHAIN_LENGTH = 24;
		/// <summary>
		/// Profiles per category, which is the second dimension of both section tables. The value
		/// 10 is also the divisor in coachingTargetPulse and the multiplier that turns resultIndex
		/// into bfResult.
		/// </summary>
		private const int COACHING_PROFILES_PER_CATEGORY = 10; 
        /// <summary>
        /// Sections per profile, matching the third dimension of both section tables and the
        /// sectionList buffer.
        /// </summary>
        private const int MAX_SECTIONS = 9;
        /// <summary>
        /// Marks a value that is used as is; the result has bit 0x80 clear, so
        /// coachingGenerateProgram never scales it.
        /// </summary>
        private static int FIXED(int v) { return v; }
		/// <summary>
		/// Sets bit 0x80 so coachingGenerateProgram scales the low 7 bits by scaleFactor/100; e.g.
		/// SCALED(60) is 188, read back as 60 plus the scale flag.
		/// </summary>
		private static int SCALED(int x) { return x|0x80; }
		/// <summary>
		/// Device whose IsCrossErgometer and IsTreadmill flags choose scale factors, RPM limits,
		/// the +5 pulse offset and which section table is used.
		/// </summary>
		private GARVATRO.Device.DeviceBase curDevice;
        /// <summary>
        /// Source of sport type, gender, age, weight and idle pulse for generateCourse and
        /// evaluateTest.
        /// </summary>
        private User curUser;
		private string _testName;
        /// <summary>
        /// Category sequence for chainType 0: 13 CC_LIBID and 11 CC_BASIC. Because CC_LIBID occurs
        /// more than 10 times, its used-profile set is reset once within one rebuild.
        /// </summary>
        readonly CoachCategory[] healthChain = new CoachCategory[] { 
	        CoachCategory.CC_LIBID, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, 
	        CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_BASIC, 
	        CoachCategory.CC_LIBID, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, 
	        CoachCategory.CC_BASIC, CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, 
	        CoachCategory.CC_LIBID, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_BASIC, 
	        CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, CoachCategory.CC_LIBID
        };

        /// <summary>
        /// Category sequence for any non-zero chainType: 8 CC_BASIC, 10 CC_LIBID and 6 CC_SPEED, so
        /// no category passes 10 uses in one rebuild.
        /// </summary>
        readonly CoachCategory[] performanceChain = new CoachCategory[] {
	        CoachCategory.CC_BASIC, CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC,
	        CoachCategory.CC_SPEED, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_SPEED,
	        CoachCategory.CC_LIBID, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_SPEED,
	        CoachCategory.CC_LIBID, CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, CoachCategory.CC_SPEED,
	        CoachCategory.CC_LIBID, CoachCategory.CC_SPEED, CoachCategory.CC_LIBID, CoachCategory.CC_BASIC,
	        CoachCategory.CC_SPEED, CoachCategory.CC_BASIC, CoachCategory.CC_LIBID, CoachCategory.CC_LIBID
        };

		/// <summary>
		/// Sections for the bike path, indexed [category group, profile 0..9, section 0..8].
		/// coachingGenerateProgram uses coachProfileIndex / 10 and % 10 for the first two indices,
		/// and the group order is health, fat metabolism, performance.
		/// </summary>
		readonly sCoachingProgramSection[,,] sectionListBike = new sCoachingProgramSection[,,]
		{
			// health section groups
			{
				// profile 1
				{
					new sCoachingProgramSection (FIXED(1), SCALED(60), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 2
				{
					new sCoachingProgramSection (FIXED(1), SCALED(60), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 3
				{
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 4
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 65),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 65),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 5
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 60, 70)
				},
				// profile 6
				{
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70)
				},
				// profile 7
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (0)
				},
				// profile 8
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(40), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 9
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75),
					new sCoachingProgramSection (FIXED(1), SCALED(4), CoachCategory.CC_LIBID, 70, 80, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75),
					new sCoachingProgramSection (FIXED(1), SCALED(4), CoachCategory.CC_LIBID, 70, 80, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 10
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 75),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				}
			},

			// fat metabolism section groups
			{
				// profile 1
				{
					new sCoachingProgramSection (FIXED(1), SCALED(60), CoachCategory.CC_LIBID, 65, 75),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 2
				{
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 3
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80),
				},
				// profile 4
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 40, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 5
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 6
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 7
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 8
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 9
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 70, 80),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 10
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				}
			},

			// performance
			{
				// profile 1
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 2
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_SPEED, 80, 90),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 3
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 70, 80),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 80, 90),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 4
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_SPEED, 80, 90),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 5
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 80, 90),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 6
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 80, 90),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 7
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_SPEED, 80, 90),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 8
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 9
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(9), CoachCategory.CC_SPEED, 80, 90, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 10
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 80, 90, 3),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 80, 90, 3),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 60, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				}
			}
		};

		/// <summary>
		/// Same layout as sectionListBike; used when the device is a cross ergometer or treadmill,
		/// with lower RPM bands and some repeated sections with pauses.
		/// </summary>
		readonly sCoachingProgramSection[,,] sectionListXTrainer = new sCoachingProgramSection[,,]
		{
			// health section groups
			{
				// profile 1
				{
					new sCoachingProgramSection (FIXED(1), SCALED(60), CoachCategory.CC_BASIC, 50, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 2
				{
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 40, 45),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 50, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 3
				{
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 60, 65),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 4
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 40, 45),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 60, 65),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 5
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 40, 45),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 60, 65),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 6
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 40, 45),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 60, 65),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 65, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 7
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(40), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 8
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(4), SCALED(10), CoachCategory.CC_BASIC, 45, 50, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 9
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 10
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 65, 70),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				}
			},
			// fat metabolism section groups
			{
				// profile 1
				{
					new sCoachingProgramSection (FIXED(1), SCALED(60), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 2
				{
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 60, 65),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 3
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 45, 50),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 55, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 4
				{
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 5
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 6
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 7
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 8
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 9
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 10
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				}
			},
			// performance
			{
				// profile 1
				{
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(5), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 2
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 3
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_BASIC, 55, 60),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_SPEED, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 4
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_SPEED, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 5
				{
					new sCoachingProgramSection (FIXED(1), SCALED(20), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(25), CoachCategory.CC_SPEED, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 6
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(30), CoachCategory.CC_SPEED, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 7
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(1), SCALED(40), CoachCategory.CC_SPEED, 60, 70),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 8
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(4), SCALED(10), CoachCategory.CC_SPEED, 60, 70, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 9
				{
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(6), SCALED(5), CoachCategory.CC_SPEED, 60, 70, 1),
					new sCoachingProgramSection (FIXED(1), SCALED(15), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				},
				// profile 10
				{
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (FIXED(2), SCALED(20), CoachCategory.CC_SPEED, 60, 70, 3),
					new sCoachingProgramSection (FIXED(1), SCALED(10), CoachCategory.CC_LIBID, 50, 55),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0),
					new sCoachingProgramSection (0)
				}
			}
		};

		/// <summary>
		/// Stores the device, user and test name; nothing is validated here, and later calls read
		/// the device flags and user fields directly.
		/// </summary>
		public IPNTest (GARVATRO.Device.DeviceBase dev, User user, string name)
		{
			curDevice = dev;
            curUser = user;
			_testName = name;
		}


		/// <summary>
		/// Target pulse as idle pulse plus a per-mille share of the reserve (220 − age − idle)
		/// given by the sport type's encumbrance factor, with 5 added on cross ergometers and
		/// treadmills.
		/// </summary>
		public int calculateTargetPulse (SportTypeEnum sportType, int age, int idlePulse)
		{
			int targetPulse;
			int encFactor = getEncumbranceFactor (sportType);

			// Example: age 40, idle 60 and factor 600 give 60 + 120 * 600 / 1000 = 60 + 72 = 132;
			// integer division truncates.
			targetPulse = idlePulse + (220 - age - idlePulse) * encFactor / 1000;
			// A cross ergometer or treadmill adds 5 to the target, e.g. 132 becomes 137.
			if (curDevice.IsCrossErgometer || curDevice.IsTreadmill) {
				targetPulse += 5;
			}
			return targetPulse;
		}


		/// <summary>
		/// Maps the sport type's integer value to a per-mille share of the pulse reserve, from 500
		/// for index 0 to 700 for index 4.
		/// </summary>
		public int getEncumbranceFactor (SportTypeEnum sportType)
		{
			int[] encumbranceFactors = new int[] { 500, 550, 600, 650, 700 };

			// Only sport type values 0..4 are valid; any other value throws
			// IndexOutOfRangeException.
			return encumbranceFactors [(int)sportType];
		}


		/// <summary>
		/// Returns the per-step load increment that generateCourse computes inline as groupIndex:
		/// 25 × table value × whole weight / 10000, scaled to 76.9% on cross ergometers and
		/// treadmills.
		/// </summary>
		public int getStepHeight (SportTypeEnum sportType, int age, int idlePulse, UserGender gender, double uweight)
		{
			// Scaling by 1000 and casting truncates the weight, and the division by 1000 below
			// leaves only its whole part, e.g. 80.9 becomes 80.
			int weight = (int)(uweight * 1000.0);
			int bfac;
			int[,] bfList = new int[,] 
			{
				{ 145, 138, 131, 123, 116, 109, 102,  94 },
				{ 170, 162, 153, 145, 136, 128, 119, 111 },
				{ 200, 190, 180, 170, 160, 150, 140, 130 },
				{ 300, 285, 270, 255, 240, 225, 210, 195 },
				{ 400, 380, 360, 340, 320, 300, 280, 260 }
			};

			int[,] fbList = new int[,] 
			{
				{ 115, 109, 104,  98,  92,  86,  81,  75 },
				{ 140, 133, 126, 119, 112, 105,  98,  91 },
				{ 170, 162, 153, 145, 136, 128, 119, 111 },
				{ 240, 228, 216, 204, 192, 180, 168, 156 },
				{ 340, 323, 306, 289, 272, 255, 238, 221 }
			};

			int uWeight = weight / 1000;
			int ageYears;
			int dependOnGender, scaleFactor;

			// Age column 0..7: under 30 is 0, 60 and over is 7, otherwise one column per 5 years,
			// e.g. 30..34 gives 1 and 55..59 gives 6.
			if (age < 30) {
				ageYears = 0;
			} else if (age >= 60) {
				ageYears = 7;
			} else {
				ageYears = (age - 30) / 5 + 1;
			}

			// A MALE user reads fbList and any other gender reads bfList; the row is the sport
			// type and must be 0..4.
			dependOnGender = gender == UserGender.MALE ? fbList [(int)sportType, ageYears] : 
				bfList [(int)sportType, ageYears];

			// Cross ergometers and treadmills use 769 per mille, all other devices 1000.
			if (curDevice.IsCrossErgometer) {
				scaleFactor = 769;
			} else if (curDevice.IsTreadmill) {
				scaleFactor = 769;
			} else {
				scaleFactor = 1000;
			}
			// Example: MALE, sport type 2, age 40 (column 3) gives 145; weight 80 gives 25 * 145 *
			// 80 / 10000 = 29, which stays 29 on a bike and becomes 29 * 769 / 1000 = 22 on a
			// cross ergometer.
			bfac = 25 * dependOnGender * uWeight / 10000;
			bfac = bfac * scaleFactor / 1000;
			return bfac;
		}

		/// <summary>
		/// Builds the test course from the user's data: the step increment (same formula as
		/// getStepHeight) becomes the treadmill target power or bike/cross-trainer watts. Each step
		/// is a point with StepLength 180, and the course carries RPM limits and the
		/// calculateTargetPulse value.
		/// </summary>
		public Course generateCourse ()
		{
			SportTypeEnum sportType = curUser.SportType;
			UserGender gender = curUser.Gender;
			int age = curUser.Age;
			int weight = (int)(curUser.Weight * 1000.0);
			int groupIndex;
			int[,] bfList = new int[,] 
			{
				{ 145, 138, 131, 123, 116, 109, 102,  94 },
				{ 170, 162, 153, 145, 136, 128, 119, 111 },
				{ 200, 190, 180, 170, 160, 150, 140, 130 },
				{ 300, 285, 270, 255, 240, 225, 210, 195 },
				{ 400, 380, 360, 340, 320, 300, 280, 260 }
			};

			int[,] fbList = new int[,] 
			{
				{ 115, 109, 104,  98,  92,  86,  81,  75 },
				{ 140, 133, 126, 119, 112, 105,  98,  91 },
				{ 170, 162, 153, 145, 136, 128, 119, 111 },
				{ 240, 228, 216, 204, 192, 180, 168, 156 },
				{ 340, 323, 306, 289, 272, 255, 238, 221 }
			};

			// Same whole-weight, age-column and table lookup as getStepHeight; changes to either
			// copy must be made in both.
			int uWeight = weight / 1000;
			int ageYears;
			int dependOnGender, scaleFactor;

			if (age < 30) {
				ageYears = 0;
			} else if (age >= 60) {
				ageYears = 7;
			} else {
				ageYears = (age - 30) / 5 + 1;
			}

			dependOnGender = gender == UserGender.MALE ? fbList [(int)sportType, ageYears] : 
				bfList [(int)sportType, ageYears];

			int i, minRPM, maxRPM;

			Course newCourse = new Course ();

            newCourse.IsIPNTest = true;

            newCourse.Name = _testName;
			newCourse.CourseType = CourseType.COACHING;

			// Device type also sets the course RPM band: 50..60 on a cross ergometer, -1/-1 on a
			// treadmill, 60..80 otherwise.
			if (curDevice.IsCrossErgometer) {
				scaleFactor = 769;
				minRPM = 50;
				maxRPM = 60;
			} else if (curDevice.IsTreadmill) {
				scaleFactor = 769;
				minRPM = -1;
				maxRPM = -1;
			} else {
				scaleFactor = 1000;
				minRPM = 60;
				maxRPM = 80;
			}
			// groupIndex is the per-step increment; step i asks for groupIndex * (i + 1).
			groupIndex = 25 * dependOnGender * uWeight / 10000;
			groupIndex = groupIndex * scaleFactor / 1000;

			// Treadmill steps are expressed as speed and inclination pairs found by TreadmillPower
			// for each target power, not as watts.
			if (curDevice.IsTreadmill) {
				TreadmillPower tp = new TreadmillPower (curUser, curDevice);
				// The first step is the lowest speed/pitch pair for one increment at the device's
				// minimum inclination.
				SpeedPitchPair? spp = tp.GetLowestSpeedPitchPair (groupIndex, curDevice.MinInclination);

				// When no first pair exists the course gets no points at all, but RPM and target
				// pulse are still set.
				if (spp != null) {
					CoursePoint newPoint = default(CoursePoint);

					newPoint.StepLength = 180;
					newPoint.Speed = spp.Value.Speed;
					newPoint.Inclination = spp.Value.Pitch;
					newCourse.addPoint (newPoint);

					// Steps 2..5 ask for 2..5 increments, searching near the last accepted pair,
					// with the inclination bound raised by i.
					for (i = 1; i < FITNESSTEST_STEPS; i += 1) {
						SpeedPitchPair? spp_near = tp.GetNearestSpeedPitchPair (groupIndex * (i + 1), spp.Value.Speed,
							                           spp.Value.Pitch, curDevice.MinInclination + i, 10.0);

						// A step with no matching pair is skipped, and spp keeps the last accepted
						// pair, so the treadmill course can have fewer than FITNESSTEST_STEPS
						// points.
						if (spp_near != null) {
							newPoint.StepLength = 180;
							newPoint.Speed = spp_near.Value.Speed;
							newPoint.Inclination = spp_near.Value.Pitch;
							newCourse.addPoint (newPoint);
							spp = spp_near;
						}
					}
				}
			} else {
				// Non-treadmill devices always get exactly FITNESSTEST_STEPS points.
				for (i = 0; i < FITNESSTEST_STEPS; i += 1) {
					CoursePoint newPoint = default(CoursePoint);

					newPoint.StepLength = 180;
					// Watts are rounded down to a multiple of 5, e.g. groupIndex 29 gives 25, 55,
					// 85, 115 and 145.
					newPoint.Watt = groupIndex * (i + 1) / 5 * 5;
					newCourse.addPoint (newPoint);
				}
			}
			newCourse.MinRPM = minRPM;
			newCourse.MaxRPM = maxRPM;
			// The course's target pulse uses the sport-type factor, not a test result.
			newCourse.TargetPulse = calculateTargetPulse (sportType, age, curUser.IdlePulse);
			newCourse.WithTargetPulse = true;

			return newCourse;
		}

		/// <summary>
		/// Scores a finished test. It finds the power reached at the training pulse, interpolates a
		/// power value (tPower), converts it per weight into a table row that gives resultIndex
		/// 50..70, and derives bfResult and pulseResult from it. It returns false, with all outputs
		/// 0, when the recorded pulse does not rise after the last course step below that power.
		/// </summary>
		public bool evaluateTest (Training training, Course course, out int pulseResult, out int bfResult, out int tPower)
		{
			bool isTreadmill = curDevice.IsTreadmill;
			TreadmillPower tp = new TreadmillPower (curUser, curDevice);

			pulseResult = 0;
			bfResult = 0;
			tPower = 0;

			SportTypeEnum sportType = curUser.SportType;
			UserGender gender = curUser.Gender;
			int age = curUser.Age;
			int weight = (int)(curUser.Weight * 1000.0);
			int pulseIdle = curUser.IdlePulse;
			// 21 rows by 8 age columns; rows rise with the level, and the column is picked by the
			// same age buckets as generateCourse.
			int[,] bfListMen = new int[,] 
			{
				{ 1450, 1380, 1310, 1230, 1160, 1090, 1020, 940 },
				{ 1500, 1430, 1350, 1280, 1200, 1130, 1050, 980 },
				{ 1550, 1470, 1400, 1320, 1240, 1160, 1090, 1010 },
				{ 1600, 1520, 1440, 1360, 1280, 1200, 1120, 1040 },
				{ 1650, 1570, 1490, 1400, 1320, 1240, 1160, 1070 },
				{ 1700, 1620, 1530, 1450, 1360, 1280, 1190, 1110 },
				{ 1750, 1660, 1580, 1490, 1400, 1310, 1230, 1140 },
				{ 1800, 1710, 1620, 1530, 1440, 1350, 1260, 1170 },
				{ 1850, 1760, 1670, 1570, 1480, 1390, 1300, 1200 },
				{ 1900, 1810, 1710, 1620, 1520, 1430, 1330, 1240 },
				{ 2000, 1900, 1800, 1700, 1600, 1500, 1400, 1300 },
				{ 2200, 2090, 1980, 1870, 1760, 1650, 1540, 1430 },
				{ 2400, 2280, 2160, 2040, 1920, 1800, 1680, 1560 },
				{ 2600, 2470, 2340, 2210, 2080, 1950, 1820, 1690 },
				{ 2800, 2660, 2520, 2380, 2240, 2100, 1960, 1820 },
				{ 3000, 2850, 2700, 2550, 2400, 2250, 2100, 1950 },
				{ 3200, 3040, 2880, 2720, 2560, 2400, 2240, 2080 },
				{ 3400, 3230, 3060, 2890, 2720, 2550, 2380, 2210 },
				{ 3600, 3420, 3240, 3060, 2880, 2700, 2520, 2340 },
				{ 3800, 3610, 3420, 3230, 3040, 2850, 2660, 2470 },
				{ 4000, 3800, 3600, 3400, 3200, 3000, 2800, 2600 },
			}; 

			// Same shape as bfListMen with lower values; see the gender selection in the scan
			// below for which list each gender reads.
			int[,] bfListWomen = new int[,] 
			{
				{ 1150, 1090, 1040,  980,  920,  860,  810,  750 },
				{ 1200, 1140, 1080, 1020,  960,  900,  840,  780 },
				{ 1250, 1190, 1130, 1060, 1000,  940,  880,  810 },
				{ 1300, 1240, 1170, 1110, 1040,  980,  910,  850 },
				{ 1350, 1280, 1220, 1150, 1080, 1010,  950,  880 },
				{ 1400, 1330, 1260, 1190, 1120, 1050,  980,  910 },
				{ 1450, 1380, 1310, 1230, 1160, 1090, 1020,  940 },
				{ 1500, 1430, 1350, 1280, 1200, 1130, 1050,  980 },
				{ 1550, 1470, 1400, 1320, 1240, 1160, 1090, 1010 },
				{ 1600, 1520, 1440, 1360, 1280, 1200, 1120, 1040 },
				{ 1700, 1620, 1530, 1450, 1360, 1280, 1190, 1110 },
				{ 1800, 1710, 1620, 1530, 1440, 1350, 1260, 1170 },
				{ 2000, 1900, 1800, 1700, 1600, 1500, 1400, 1300 },
				{ 2100, 2000, 1890, 1790, 1680, 1580, 1470, 1370 },
				{ 2300, 2190, 2070, 1960, 1840, 1730, 1610, 1500 },
				{ 2400, 2280, 2160, 2040, 1920, 1800, 1680, 1560 },
				{ 2600, 2470, 2340, 2210, 2080, 1950, 1820, 1690 },
				{ 2800, 2660, 2520, 2380, 2240, 2100, 1960, 1820 },
				{ 3000, 2850, 2700, 2550, 2400, 2250, 2100, 1950 },
				{ 3200, 3040, 2880, 2720, 2560, 2400, 2240, 2080 },
				{ 3400, 3230, 3060, 2890, 2720, 2550, 2380, 2210 },
			}; 

			int sportIndex, resultIndex;
			int v1 = 0, v2 = 0, groupIndex;
			int startPulse = 0, targetPulse = 0;
			int bfac;
			int scaleFactor, dependOnGender, dependOnAge;
			int i;
			bool found;

			List<TrainingData> tp_onTraining = training.getPoints ();

			int trainingPulse = training.TargetPulse;

			// v2 is the power at the first recorded sample whose pulse reaches
			// training.TargetPulse. On a treadmill it is computed from speed and grade; if no
			// sample reaches the pulse, v2 stays 0.
			for (i = 0; i < tp_onTraining.Count; i += 1) {
				if (tp_onTraining [i].Pulse >= trainingPulse) {
					if (isTreadmill) {
						v2 = (int)tp.GetPower (tp_onTraining [i].Speed, tp_onTraining [i].Grade);
					} else {
						v2 = (int)tp_onTraining [i].Power;
					}
					break;
				}
			}

			// Goes through the course steps in order and keeps overwriting v1, so it ends as the
			// power of the last step below v2 − 0.2. With rising steps that is the highest step
			// under v2.
			for (i = 0; i < course.getNumberOfPoints(0); i += 1) {
				if (isTreadmill) {
					double power = tp.GetPower (course.getPoint(0, i).Speed, course.getPoint(0, i).Inclination);

					if (power < v2 - 0.2) {
						v1 = (int)power;
					}
				} else if (course.getPoint(0, i).Watt < v2 - 0.2) {
					v1 = (int)course.getPoint(0, i).Watt;
				}
			}
			found = false;
			// startPulse is the pulse of the first sample whose power exceeds v1 + 0.1, and
			// targetPulse is the pulse of the last sample from that point on.
			for (i = 0; i < tp_onTraining.Count; i += 1) {
				double power = isTreadmill ? tp.GetPower (tp_onTraining [i].Speed, tp_onTraining [i].Grade) :
					tp_onTraining [i].Power;
				if (!found && power > v1 + 0.1) {
					startPulse = (int)tp_onTraining [i].Pulse;
					found = true;
				}
				if (found) {
					targetPulse = (int)tp_onTraining [i].Pulse;
				}
			}
			// Covers a flat or falling pulse and the case where no sample passes v1, when both
			// stay 0; returning here also avoids dividing by zero below.
			if (targetPulse <= startPulse) {
				return false;
			}
			// Linear interpolation of power at the training pulse. Example: v1 85, v2 115, start
			// 110, target 140 and training pulse 132 give 85 + 30 * 22 / 30 = 107.
			groupIndex = v1 + (v2 - v1) * (trainingPulse - startPulse) / (targetPulse - startPulse);
			scaleFactor = curDevice.IsCrossErgometer || curDevice.IsTreadmill ? 13000 : 10000;
			// weight / 100 is the weight in tenths, so power per tenth is scaled by 10000 (13000
			// for cross ergometer or treadmill). Example: 107 at weight 80 gives 107 * 10000 / 800
			// = 1337.
			bfac = groupIndex * scaleFactor / (weight / 100);

			if (age < 30) {
				dependOnAge = 0;
			} else if (age >= 60) {
				dependOnAge = 7;
			} else {
				dependOnAge = (age - 30) / 5 + 1;
			}

			resultIndex = 0;

			// Picks the first row whose value in the age column is at least bfac, falling back to
			// row 20, so resultIndex is always 50..70.
			for(sportIndex = 0; sportIndex <= 20; sportIndex += 1) {
				// Row values come from bfListWomen when gender is MALE and from bfListMen
				// otherwise.
				dependOnGender = gender == UserGender.MALE ? bfListWomen [sportIndex, dependOnAge] : 
					bfListMen [sportIndex, dependOnAge];
				// Example: MALE, age 40 (column 3) and bfac 1337 stop at row 9 (1360), giving
				// resultIndex 59.
				if (bfac <= dependOnGender || sportIndex == 20) {
					resultIndex = 50 + sportIndex;
					break;
				}
			}

			// bfResult is resultIndex × 10, so 500..700, the same per-mille range as
			// getEncumbranceFactor.
			bfResult = resultIndex * COACHING_PROFILES_PER_CATEGORY;
			// Same formula as calculateTargetPulse with bfResult as factor. Example: idle 60, age
			// 40 and index 59 give 60 + 120 * 59 / 100 = 130, plus 5 on cross ergometer or
			// treadmill.
			pulseResult = pulseIdle + (220 - age - pulseIdle) * resultIndex / 100;
			if (curDevice.IsCrossErgometer || curDevice.IsTreadmill) {
				pulseResult += 5;
			}
			tPower = groupIndex;

			return true;
		}

		/// <summary>
		/// Pulse band for a category around baseRate: CC_LIBID 85.5%..95% minus 1, CC_BASIC
		/// 95%..105%, CC_SPEED 105% plus 1..115.5%. The ±1 keeps neighbouring bands from sharing a
		/// value, and any other category returns 0/0.
		/// </summary>
		public void coachingScalePulseRate (int baseRate, CoachCategory cc, out int min, out int max)
		{
			min = 0;
			max = 0;

			switch (cc) {
			case CoachCategory.CC_LIBID:
				// Example with base 130: CC_LIBID 111..122, CC_BASIC 123..136, CC_SPEED 137..150.
				min = baseRate * 855 / 1000;
				max = baseRate * 95 / 100 - 1;
				break;

			case CoachCategory.CC_BASIC:
				min = baseRate * 95 / 100;
				max = baseRate * 105 / 100;
				break;

			case CoachCategory.CC_SPEED:
				min = baseRate * 105 / 100 + 1;
				max = baseRate * 1155 / 1000;
				break;
			}
		}

		/// <summary>
		/// Target pulse per point: 90% of baseRate for CC_LIBID, 100% for CC_BASIC and 110% for
		/// CC_SPEED, truncated, e.g. 130 gives 117, 130 and 143. Any other category gives 0.
		/// </summary>
		public int coachingTargetPulse (int baseRate, CoachCategory cc)
		{
			switch (cc) {
			case CoachCategory.CC_LIBID:
				return baseRate * 9 / COACHING_PROFILES_PER_CATEGORY;

			case CoachCategory.CC_BASIC:
				return baseRate;

			case CoachCategory.CC_SPEED:
				return baseRate * 11 / COACHING_PROFILES_PER_CATEGORY;
			}
			return 0;
		}

		/// <summary>
		/// Start power from the power at the training pulse: 75%, 85% or 95% by category, then
		/// rounded to a multiple of 5. An unknown category yields 0.
		/// </summary>
		public int coachingStartPower (int powerAtTrainingPulse, CoachCategory cc)
		{
			int power = 0;

			switch (cc) {
			case CoachCategory.CC_LIBID:
				power = powerAtTrainingPulse * 75 / 100;
				break;

			case CoachCategory.CC_BASIC:
				power = powerAtTrainingPulse * 85 / 100;
				break;

			case CoachCategory.CC_SPEED:
				power = powerAtTrainingPulse * 95 / 100;
				break;
			}
			// Adding 2 before truncating to fives rounds to the nearest 5 with remainders 3 and 4
			// going up, e.g. 107 at 95% is 101, which becomes 100.
			power = (power + 2) / 5 * 5; // round to 5
			return power;
		}

		/// <summary>
		/// Returns the profile index (category × 10 + profile) for one of the 24 chain slots. On a
		/// new seed or chain type the whole chain is rebuilt with a seeded Random, so the same seed
		/// and type give the same sequence, and within each run of 10 uses of a category no profile
		/// repeats.
		/// </summary>
		public int coachingRandomizeChainSlot (int randomSeed, int chainType, int slotIndex)
		{
			// Seed 0 is treated as 1, so seeds 0 and 1 produce the same chain.
			if (randomSeed == 0) {
				randomSeed = 1;
			}

			// Reuses the static picks while seed and chain type match the last rebuild; otherwise
			// all 24 slots are recomputed at once.
			if (randomSeed != cacheSeed || cacheType != chainType) {
				int index, i;
				int[] catUsedFlags = new int[3];
				int[] catCount = new int[3];

				cacheSeed = randomSeed;
				cacheType = chainType;

				CoachCategory[] chain;

				// A fixed seed makes Random produce the same number sequence on each rebuild, so
				// picks are reproducible for a given seed.
				Random rnd = new Random (randomSeed);
				chain = (chainType != 0) ? performanceChain : healthChain;

				for (i = 0; i < 3; i += 1) {
					catUsedFlags [i] = 0;
					catCount [i] = 0;
				}

				for (i = 0; i < COACHING_CHAIN_LENGTH; i += 1) {
					CoachCategory cat = chain [i];

					// After 10 picks every profile of the category is used, so its set and count
					// start over; only the health chain's CC_LIBID reaches this.
					if (catCount [(int)cat] == COACHING_PROFILES_PER_CATEGORY) {
						catCount [(int)cat] = 0;
						catUsedFlags [(int)cat] = 0;
					}

					int profileIndex;
					// With 9 profiles used only one is left, so it is taken without a random draw
					// by finding the single clear bit.
					if (catCount [(int)cat] == 9) {
						for (index = 0; index < COACHING_PROFILES_PER_CATEGORY; index += 1) {
							if ((int)(catUsedFlags [(int)cat] & (1 << index)) == 0) {
								break;
							}
						}
						profileIndex = index;
					} else {
						// random selection from unused indices
						int rndNum = (int)(((long)rnd.Next () * (COACHING_PROFILES_PER_CATEGORY - catCount [(int)cat] - 1) + 0x3fffffffL) / int.MaxValue);
						// rndNum, computed just above, scales rnd.Next() to 0..(9 − count),
						// rounding with a bias of half of int.MaxValue. That range gives exactly
						// one value per unused profile, e.g. count 0 gives 0..9 and count 8 gives
						// 0..1.
						int count = 0;

						// Walks the unused profiles in index order and stops at the rndNum-th one.
						for (profileIndex = 0; profileIndex < COACHING_PROFILES_PER_CATEGORY; profileIndex += 1) {
							if ((int)(catUsedFlags [(int)cat] & (1 << profileIndex)) == 0) {
								if (count == rndNum) {
									break;
								}
								count += 1;
							}
						}	
					}
					// Marks the profile used in the category's bit set so later draws skip it
					// until the set is reset.
					catUsedFlags [(int)cat] = catUsedFlags [(int)cat] | (1 << profileIndex);
					catCount [(int)cat] += 1;
					// Stores the pick as category × 10 + profile, the form coachingGenerateProgram
					// expects.
					profileCache [i] = (int)cat * COACHING_PROFILES_PER_CATEGORY + profileIndex;
				}
			}
			// slotIndex must be 0..23; the result comes from the cache built for the current seed
			// and chain type.
			return profileCache [slotIndex];
		}

		/// <summary>
		/// Expands one category × 10 + profile index into a course with one point per minute-step.
		/// Work points get the category's target pulse and RPM limits, and pause points get zeros.
		/// Scaled lengths are multiplied by scaleFactor percent, with fractions carried forward so
		/// the total stays close to the scaled sum.
		/// </summary>
		public Course coachingGenerateProgram (int coachProfileIndex, int basePulseRate, int scaleFactor, int powerAtTrainingPulse)
		{
			int seconds;
			sCoachingProgramSection[] sectionList = new sCoachingProgramSection[MAX_SECTIONS];
			int i;
			int s, rest;
			// The tens digit of the index is the category; the same value selects the section
			// group in the table below.
			CoachCategory cc = (CoachCategory)(coachProfileIndex / COACHING_PROFILES_PER_CATEGORY);
			Course newCourse;

			// Cross ergometers and treadmills take sections from sectionListXTrainer, all other
			// devices from sectionListBike; the index must be below 30 or the lookup throws.
			if (curDevice.IsCrossErgometer || curDevice.IsTreadmill) {
				for (i = 0; i < MAX_SECTIONS; i += 1) {
					sectionList [i] = sectionListXTrainer [coachProfileIndex / COACHING_PROFILES_PER_CATEGORY,
						coachProfileIndex % COACHING_PROFILES_PER_CATEGORY, i];
				}
			} else {
				for (i = 0; i < MAX_SECTIONS; i += 1) {
					sectionList [i] = sectionListBike [coachProfileIndex / COACHING_PROFILES_PER_CATEGORY,
						coachProfileIndex % COACHING_PROFILES_PER_CATEGORY, i];
				}
			}

			newCourse = new Course ();

            // Marks the course as coaching, not the test, and non-customizable.
            newCourse.IsIPNCourse = true;
			newCourse.CourseType = CourseType.COACHING;
			newCourse.Customizable = false;

			// The course name is fixed per category; an unknown category leaves Name unset.
			switch (cc) {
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
			// Start power follows the category of the first section, which can differ from the
			// profile's group category.
			newCourse.HRCStartPower = coachingStartPower (powerAtTrainingPulse, sectionList [0].category);

			seconds = 0;
			rest = 0;

			for (s = 0; s < MAX_SECTIONS; s += 1) {
				// Only the low 7 bits count; empty sections have 0 and add nothing.
				int repeatCount = sectionList [s].repeatCount & 127;

				if ((sectionList [s].repeatCount & 0x80) != 0) {
					repeatCount = (repeatCount * scaleFactor / 100);
				}
				for (i = 0; i < repeatCount; i += 1) {
					int length = sectionList [s].length & 127;

					// Scaled length is length × scaleFactor / 100, and the lost remainder piles up
					// in rest across all repeats and sections. Example: scaleFactor 75 and two
					// lengths of 10 give 7 (rest 50) then 8 (rest reaches 100), 15 in total.
					if ((sectionList [s].length & 0x80) != 0) {
						int val = length * scaleFactor;
						rest += val % 100;
						length = val / 100;
						if (rest >= 100) {
							rest -= 100;
							length += 1;
						}
					}

					int j;
					// Each work point has StepLength 60 and the section's pulse target and RPM
					// limits.
					for (j = 0; j < length; j += 1) {
						CoursePoint newPoint = default(CoursePoint);

						newPoint.Pulse = coachingTargetPulse (basePulseRate, sectionList [s].category);
						newPoint.StepLength = 60;
						newPoint.MinRPM = sectionList [s].minRPM;
						newPoint.MaxRPM = sectionList [s].maxRPM;
						newCourse.addPoint (newPoint);
						seconds += 1;
					}
					// Pause points follow every repeat, including the last, with pulse and RPM
					// limits of 0.
					for (j = 0; j < sectionList [s].pauseDuration; j += 1) {
						CoursePoint newPoint = default(CoursePoint);

						newPoint.Pulse = 0;
						newPoint.StepLength = 60;
						newPoint.MinRPM = 0;
						newPoint.MaxRPM = 0;
						newCourse.addPoint (newPoint);
						seconds += 1;
					}
				}
			}

			// The course holds only points and settings; scaleFactor 100 keeps every table length
			// unchanged.
			return newCourse;
		}
	}
}
