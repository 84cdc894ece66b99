using System.Collections.Generic;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class OptionsService
	{
		internal OptionsService()
		{
			this.address = new List<NetworkEditor>();
		}

		/// <summary>
		/// Before appending a point, drops the previous last point if it coincides with the one
		/// before it.
		/// </summary>
		internal void JoinResource(NetworkEditor point)
		{
			int count = this.address.Count;
			if (count > 1 && !this.address[count - 2].CloneBuilder(this.address[count - 1]))
			{
				this.address.RemoveAt(count - 1);
			}
			this.address.Add(point);
		}

		/// <summary>
		/// Replaces the last point, or adds the point when the list is empty.
		/// </summary>
		internal void ListMemory(NetworkEditor point)
		{
			if (this.address.Count > 0)
			{
				this.address[this.address.Count - 1] = point;
				return;
			}
			this.address.Add(point);
		}

		/// <summary>
		/// Removes trailing duplicates while keeping the final point. When closed, it also drops
		/// end points that coincide with the first point.
		/// </summary>
		internal void CloseBitmap(bool closed)
		{
			int count = this.address.Count;
			while (count > 1 && !this.address[count - 2].CloneBuilder(this.address[count - 1]))
			{
				NetworkEditor last = this.address[count - 1];
				this.address.RemoveAt(count - 1);
				count = this.address.Count;
				this.address[count - 1] = last;
			}
			if (closed)
			{
				while (count > 1 && !this.address[count - 1].CloneBuilder(this.address[0]))
				{
					this.address.RemoveAt(count - 1);
					count = this.address.Count;
				}
			}
		}

		internal List<NetworkEditor> address;
	}
}
