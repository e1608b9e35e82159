/*
 * Supplies a table's section count, rows per section, header titles and a cell for each index
 * path, and receives display and selection events; every call is passed the table view.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	public interface UITableViewDelegate
	{
		int NumberOfSectionsInTableView(UITableView tableView);
		string TitleForHeaderInSection(UITableView tableView, int section);
		int NumberOfRowsInSection(UITableView tableView, int section);
		void WillDisplayCell(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath);
		void DidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath);
		UITableViewCell CellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath);
	}
}
