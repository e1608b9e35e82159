/*
 * Stores one completed flag per achievement slot and answers counting and row-mapping questions
 * about them. AchievementsState owns a bool array of FGParams.MaxAchievementCount entries and
 * writes and reads it in slot order. AchievementsStateUtils counts over the first table.m_count
 * slots and treats an entry as invisible only while it is both hidden and incomplete.
 */
using System.IO;
using LanvaNor;

namespace FlowerGarden
{
	public struct AchievementsState : IReadFromStream, IWriteToStream
	{
		public const uint AchievementsVersion = 1;
		public static uint AchievementsDataType = MakeFourCc.Do('f','g','a','c');
		public bool[] m_completed;
		/// <summary>
		/// The int argument is ignored; this constructor allocates m_completed, which a default
		/// AchievementsState leaves null. Reset receives a copy of the struct but shares the same
		/// array, so the clearing still applies.
		/// </summary>
		public AchievementsState(int parameterless)
		{
			m_completed = new bool[FGParams.MaxAchievementCount];
			AchievementsStateUtils.Reset(this);
		}
		public void Write(BinaryWriter writer)
		{
			for (int i = 0; i < FGParams.MaxAchievementCount; i++) {
				writer.Write(m_completed[i]);
			}
		}
		/// <summary>
		/// Read fills an existing array, so the state must come from the constructor first. The
		/// stream must hold MaxAchievementCount booleans, as Write produces.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			for (int i = 0; i < FGParams.MaxAchievementCount; i++) {
				m_completed[i] = reader.ReadBoolean();
			}
		}
	}
	public class AchievementsStateUtils
	{
		public static void Reset(AchievementsState state)
		{
			for (int i = 0; i < FGParams.MaxAchievementCount; i++) {
				state.m_completed[i] = false;
			}
		}
		public static int GetIndexOfVisibleAchievement(AchievementsState state, AchievementTable table, int index)
		{
			// Return the real index for the achievement that is displayed in the index-th position.
			int visibleCount = 0;
			// For example, with A shown, B hidden and incomplete, and C shown, row 1 maps to index
			// 2. A row past the visible count is returned unchanged.
			for (int i = 0; i < table.m_count; i++) {
				AchievementInfo info = table.m_infos[i];
				if ( info.hidden && !state.m_completed[i] ) {
					continue;
				}
				if ( visibleCount == index ) {
					return i;
				} else {
					visibleCount++;
				}
			}
			return index;
		}
		public static int GetCompletedCount(AchievementsState state, AchievementTable table)
		{
			int count = 0;
			for (int i = 0; i < table.m_count; i++) {
				if ( state.m_completed[i] ) {
					count++;
				}
			}
			return count;
		}
		public static int GetVisibleCount(AchievementsState state, AchievementTable table)
		{
			int count = 0;
			for (int i = 0; i < table.m_count; i++) {
				AchievementInfo info = table.m_infos[i];
				if ( info.hidden && !state.m_completed[i] ) {
					continue;
				}
				count++;
			}
			return count;
		}
		public static int GetCompletedPointCount(AchievementsState state, AchievementTable table)
		{
			int count = 0;
			for (int i = 0; i < table.m_count; i++) {
				if ( state.m_completed[i] ) {
					AchievementInfo info = table.m_infos[i];
					count += info.points;
				}
			}
			return count;
		}
		public static void Save(AchievementsState state)
		{
			SerializationUtils.SaveAchievements(state);
		}
		public static void Load(ref AchievementsState state)
		{
			SerializationUtils.LoadAchievements(ref state);
		}
	}
}
