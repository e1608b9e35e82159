/*
 * Checks the game's shipped content and the readers for it: the keychain kept under the
 * persistent-data folder, the sprite definition for the GUI atlas, the planter model and the
 * default seed files. Tests that change process-wide state restore it or remove it in finally
 * blocks, so later tests see the starting state. That state includes the
 * UNITY_PERSISTENT_DATA_PATH variable, the keychain's static cache and a folder under Resources.
 * Raw files are read from ContentDir, the Content folder copied beside the test binaries.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace FlowerGarden.Tests
{
	public class ContentTests
	{
		/// <summary>
		/// Resources/Content beside the test binaries; the sprite test reads the definition text
		/// from here and the seed test reads the raw Seed00bin bytes.
		/// </summary>
		internal static readonly string ContentDir = Path.Combine(AppContext.BaseDirectory, "Resources", "Content");

		/// <summary>
		/// A new folder under the system temp path on each call, so each keychain run starts with
		/// no saved file; the folders are left in place afterwards.
		/// </summary>
		static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "fg-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void KeychainKeepsKeysAcrossALaunchAndAnswersAbsentOnes()
		{
			string saved = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
			// The keychain's private static cache; setting it to null makes the next call read
			// from disk, as a fresh launch would.
			FieldInfo cache = typeof(KeychainUtils).GetField("s_keychain", BindingFlags.NonPublic | BindingFlags.Static);
			try
			{
				Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", TempDir());
				cache.SetValue(null, null);                                      // a new launch
				// With an empty folder and no cache, a missing key reads as null, and as 0 through
				// GetKeyInt.
				Assert.Null(KeychainUtils.GetKey("credits"));
				Assert.Equal(0, KeychainUtils.GetKeyInt("credits"));

				KeychainUtils.SetKey("120", "credits");
				KeychainUtils.SetKey("not a number", "fgpurchases");
				// The second SetKey on credits replaces 120 with 3, and GetKeyInt yields 0 for the
				// unparsable fgpurchases value.
				KeychainUtils.SetKey("3", "credits");
				Assert.Equal(3, KeychainUtils.GetKeyInt("credits"));
				Assert.Equal(0, KeychainUtils.GetKeyInt("fgpurchases"));

				cache.SetValue(null, null);                                      // read back from disk
				Assert.Equal("3", KeychainUtils.GetKey("credits"));
				Assert.Equal("not a number", KeychainUtils.GetKey("fgpurchases"));
				// greenthumb was never set, so it is still absent after the reload from disk.
				Assert.Null(KeychainUtils.GetKey("greenthumb"));

				// A file of another kind is not taken for the keychain.
				Keychain other = new Keychain();
				// Overwrites Keychain.bin with a header that carries the seed data type and
				// version 1, so LoadKeychain must return false.
				SerializationUtils.WriteToFile("Keychain.bin", other, new SerializedHeader { m_dataType = Seed.SeedDataType, m_version = 1 }, true);
				Assert.False(SerializationUtils.LoadKeychain(ref other));
			}
			finally
			{
				// Restores the variable and clears the cache again, so no other test reads this
				// test's keychain from the temporary folder.
				Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saved);
				cache.SetValue(null, null);
			}
		}

		[Fact]
		public void SpriteDefinitionGivesOneRegionPerSpriteIdInsideTheAtlas()
		{
			var page = new SpritePage();
			// Loads the definition for the @2x atlas; the number of frames must equal
			// SpriteId.Count.
			Assert.True(page.Load("GuiElements@2x", "Content/GuiElementsDef@2x.txt", true));
			Assert.Equal((int)SpriteId.Count, page.frames.GetCount());

			// The names in the file are not read: the lines must come in SpriteId order.
			string[] names = File.ReadAllLines(Path.Combine(ContentDir, "GuiElementsDef@2x.txt"))
				.Where(l => l.Trim().Length > 0).Select(l => l.Split(' ')[0]).ToArray();
			// Frame i is looked up as (SpriteId)i, so the order of the lines is all that ties a
			// region to its id.
			Assert.Equal(Enumerable.Range(0, (int)SpriteId.Count).Select(i => ((SpriteId)i).ToString()), names);

			// The atlas texture supplies the bounds that every region must fit inside.
			Texture2D atlas = new ContentManager(null, "Content").Load<Texture2D>("GuiElements@2x");
			Rect[] regions = Enumerable.Range(0, page.frames.GetCount()).Select(i => page.frames[i].region).ToArray();
			for (int i = 0; i < regions.Length; ++i)
			{
				Rect r = regions[i];
				// Each region must be non-empty and lie within the atlas width and height; the
				// sprite's id is the failure message.
				Assert.True(r.top < r.bottom && r.left < r.right, ((SpriteId)i).ToString());
				Assert.True(r.top >= 0 && r.left >= 0 && r.bottom <= atlas.Height && r.right <= atlas.Width, ((SpriteId)i).ToString());
				// Each region is compared only with earlier ones, so every pair is checked once:
				// n(n-1)/2 checks in all.
				for (int j = 0; j < i; ++j)
				{
					Rect o = regions[j];
					// Edges are half-open: two regions where one's right equals the other's left
					// only touch and do not overlap.
					bool overlap = r.left < o.right && o.left < r.right && r.top < o.bottom && o.top < r.bottom;
					Assert.False(overlap, (SpriteId)i + " overlaps " + (SpriteId)j);
				}
			}
			// Spot checks of two sizes in atlas pixels.
			Assert.Equal(128f, page.frames[(int)SpriteId.WaterButton].region.Width);
			Assert.Equal(28f, page.frames[(int)SpriteId.WaterMeterScale].region.Height);
		}

		[Fact]
		public void PlanterModelReadsWholeMeshes()
		{
			// Room for two meshes; the file must fill one or two.
			var meshes = new CountedArrayStorage<Mesh>(2);
			MeshUtils.LoadGeometry("Content/PlanterGeom.model", meshes);
			Assert.InRange(meshes.GetCount(), 1, 2);
			for (int i = 0; i < meshes.GetCount(); ++i)
			{
				Mesh mesh = meshes[i];
				Assert.NotNull(mesh.vb);
				Assert.NotNull(mesh.ib);
				int vertices = mesh.vb.m_count;
				Assert.True(vertices > 0 && mesh.ib.m_count > 0);
				// The index buffer holds whole triangles, so its count is a multiple of 3.
				Assert.Equal(0, mesh.ib.m_count % 3);
				Assert.Equal(vertices, mesh.vb.m_xnaVB.VertexPosition.Length);
				// Only the first m_count entries of the index data are in use; each must name an
				// existing vertex, e.g. 0 to 23 for 24 vertices.
				Assert.All(mesh.ib.m_data.Take(mesh.ib.m_count), index => Assert.InRange(index, 0, vertices - 1));
				// Positions must be finite with |x| under 100, so misread bytes that give NaN or
				// huge values fail here.
				Assert.All(mesh.vb.m_xnaVB.VertexPosition, v => Assert.True(float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z) && Math.Abs(v.x) < 100));
			}
			// A model file that does not exist throws FileNotFoundException.
			Assert.Throws<FileNotFoundException>(() => MeshUtils.LoadGeometry("Content/NoSuchGeom.model", meshes));
		}

		[Fact]
		public void SeedFilesReadWholeAndABadHeaderIsRefused()
		{
			// Twenty files in the default group, Seed00bin to Seed19bin, with no dot before bin.
			for (int i = 0; i < 20; ++i)
			{
				using (Stream s = TitleContainer.OpenStream(string.Format("Content/Seeds/00_Default/Seed{0:00}bin", i)))
				using (var reader = new BinaryReader(s))
				{
					// Each file is two uint32 words, the data type and then the version, followed
					// by one Seed; the stream must end there, so Read consumes every byte.
					Assert.Equal(Seed.SeedDataType, reader.ReadUInt32());
					Assert.Equal(Seed.SeedVersion, reader.ReadUInt32());
					new Seed(0).Read(reader);
					Assert.Equal(s.Length, s.Position);
				}
			}

			// Load reads all groups: 20 seeds in the default group and 6 in each of five more, 50
			// in all, each id equal to its index.
			var seeds = new Seeds(0);
			seeds.Load();
			Assert.Equal(20, seeds.m_groups[0].m_count);
			Assert.Equal(50, seeds.m_seedCount);
			Assert.All(Enumerable.Range(0, 50), id => Assert.Equal(id, seeds.m_seeds[id].m_id));
			Assert.All(seeds.m_seeds.Take(50), seed => Assert.Matches("^[A-Z][A-Za-z -]+$", seed.m_name));
			// Among the first 20 seeds, only ids 0, 2, 4, 11 and 13 start out available.
			Assert.Equal(new[] { 0, 2, 4, 11, 13 }, Enumerable.Range(0, 20).Where(i => seeds.m_seeds[i].m_available));
			Assert.All(Enumerable.Range(1, 5), g => Assert.Equal(6, seeds.m_groups[g].m_count));

			// The reader refuses a newer version, another kind of file and a cut file.
			// The files go into the copied Resources folder, where the game reads its seeds.
			string folder = "fg-test-" + Guid.NewGuid().ToString("N");
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
			byte[] good = File.ReadAllBytes(Path.Combine(ContentDir, "Seeds", "00_Default", "Seed00bin"));
			byte[] newer = (byte[])good.Clone(), other = (byte[])good.Clone();
			// BinaryReader is little-endian, so byte 4 is the low byte of the version word.
			newer[4] = 3;
			// The first byte belongs to the data-type word.
			other[0] = (byte)'x';
			// Slot 0 is good, 1 newer, 2 of another kind and 3 cut in half; slot 4 is never
			// written, so the fifth load is for a missing file.
			byte[][] files = { good, newer, other, good.Take(good.Length / 2).ToArray() };
			Directory.CreateDirectory(dir);
			for (int i = 0; i < files.Length; ++i)
			{
				File.WriteAllBytes(Path.Combine(dir, string.Format("Seed{0:00}bin", i)), files[i]);
			}
			try
			{
				// LoadSeed takes a seed index and a folder under Resources; the query is lazy, so
				// the loads run at ToArray, inside the try.
				var results = Enumerable.Range(0, 5).Select(i => { Seed seed = new Seed(0); return SerializationUtils.LoadSeed(ref seed, i, folder, true); });
				Assert.Equal(new[] { true, false, false, false, false }, results.ToArray());
			}
			finally
			{
				// Deletes the folder even when an assertion fails, so test files do not pile up
				// under Resources.
				Directory.Delete(dir, true);
			}
		}
	}
}
