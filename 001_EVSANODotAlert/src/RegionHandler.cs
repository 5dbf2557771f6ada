using System.Drawing;
using System.Collections;

namespace EVSANO.DotAlert
{
	/// <summary>
	/// Maps area names such as "title", "body" and "button" to regions for mouse hit testing. Each
	/// name holds at most one region.
	/// </summary>
	internal sealed class RegionHandler {
		public RegionHandler() {}

		private Hashtable RegionCol = new System.Collections.Hashtable();
		
		/// <summary>
		/// Internal method adds Region with Rectangle structure
		/// </summary>
		/// <param name="rgn">Region area</param>
		/// <param name="key">Control Text</param>
		internal void Add(Region rgn, string key)
		{
			// Adding an existing name replaces its region, so each repaint overwrites the last
			// one, which is disposed.
			if(!RegionCol.ContainsKey(key)) {
				RegionCol.Add(key, rgn);
			}else {
				((Region)RegionCol[key]).Dispose();
				RegionCol[key] = rgn;
			}
		}
		
		/// <summary>
		/// clear region collection
		/// </summary>
		internal void Clear() {
			foreach(Region r in RegionCol.Values) r.Dispose();
			RegionCol.Clear();
		}
		/// <summary>
		/// remove the region at specified index from region collection
		/// </summary>
		internal void Remove(int index) {
			RegionCol.Remove(new ArrayList(RegionCol.Keys)[index]);
		}

		/// <summary>
		/// remove the region from region collection
		/// </summary>
		internal void Remove(string key) {
			RegionCol.Remove(key);
		}
		/// <summary>
		/// Get Count Item in Region collection
		/// </summary>
		internal int Count {
			get {return RegionCol.Count;}
		}

		/// <summary>
		/// internal method checks to see whether the point is in the range of registered regions
		/// </summary>
		/// <param name="x">X position</param>
		/// <param name="y">Y position</param>
		/// <param name="ctl">Control Name</param>
		internal bool InBounds(int x, int y, out string ctl) {
			Region r;
			// Hashtable enumeration order is undefined, so when regions overlap, the first match
			// is arbitrary.
			IDictionaryEnumerator rEnum = RegionCol.GetEnumerator();
			while(rEnum.MoveNext()) {
				r = (Region)rEnum.Value;
				if(r.IsVisible(x, y)) {
					ctl = (string)rEnum.Key;
					return true;
				}
			}
			ctl = null;
			return false;
		}
		/// <summary>
		/// internal method checks to see whether the point is in the range of given control
		/// </summary>
		/// <param name="x">X Position</param>
		/// <param name="y">Y Position</param>
		/// <param name="ctlName">Control Name</param>
		internal bool InBoundControl(int x, int y, string ctlName) {
			Region r;
			IDictionaryEnumerator rEnum = RegionCol.GetEnumerator();

			string keyName;
			while(rEnum.MoveNext()) {
				keyName = (string)rEnum.Key;
				// Only the region with this exact name is tested. An unknown name returns false.
				if(keyName == ctlName) {
					r = (Region)rEnum.Value;
					if(r.IsVisible(x, y)) {
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// internal method
		/// </summary>
		/// <param name="g">Graphics object</param>
		internal void Draw(Graphics g) 
		{
			// Outlines every registered region in GreenYellow, which shows the hit areas visually.
			Region r;
			IDictionaryEnumerator rEnum = RegionCol.GetEnumerator();

			while(rEnum.MoveNext()) {
				r = (Region)rEnum.Value;
				Rectangle rect = new System.Drawing.Rectangle(System.Convert.ToInt32(r.GetBounds(g).X), 
															  System.Convert.ToInt32(r.GetBounds(g).Y), 
															  System.Convert.ToInt32(r.GetBounds(g).Width), 
															  System.Convert.ToInt32(r.GetBounds(g).Height));
				using(Pen pen = new Pen(Color.GreenYellow)) g.DrawRectangle(pen, rect);
			}
		}
	// internal class RegionHandler end
	}
}
