using System;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// GeneralForm's grid of 2x3 icons for one page. The selected cell shows the odd image of its
	/// pair; the selection moves only among the visible cells.
	/// </summary>
	class FieldClass
	{
		const int maxX = 2;
		const int maxY = 3;
		public ImageList imageList;
		private PictureClass[,] pictures = new PictureClass[maxX, maxY];
		private int numCount;
		private int posX = 0;
		private int posY = 0;

		public FieldClass(int numCount, ImageList imageList, string[] textList, GeneralForm form)
		{
			this.numCount = numCount;
			this.imageList = imageList;
			for (int y = 0; y < maxY; y++)
			{
				for (int x = 0; x < maxX; x++)
				{
					int textIndex = numCount / 2 + y * maxX + x;
					string text = textIndex < textList.Length ? textList[textIndex] : "";
					FieldType ft = (x == posX && y == posY) ? FieldType.NOT_ANSWERED_TYPE : FieldType.ANSWERED_TYPE;
					pictures[x, y] = new PictureClass(x, y, maxX, maxY, ft, numCount, this, text, form);
				}
			}
		}

		public void Move(MoveType moveType)
		{
			int x = posX;
			int y = posY;
			// Steps on, wrapping at the edges, until a visible cell is found or the row or column
			// has been gone round.
			for (int i = 0; i < maxX * maxY; i++)
			{
				if (moveType == MoveType.up) y = (y + maxY - 1) % maxY;
				else if (moveType == MoveType.down) y = (y + 1) % maxY;
				else if (moveType == MoveType.left) x = (x + maxX - 1) % maxX;
				else x = (x + 1) % maxX;
				if (pictures[x, y].IsPictVisible())
				{
					SetPictureType(x, y);
					return;
				}
			}
		}

		public int[] GetSelectPosition()
		{
			return new int[] { posX, posY };
		}

		public void SetPictureType(int x, int y)
		{
			if (!pictures[x, y].IsPictVisible()) return;
			pictures[posX, posY].SetFieldType(numCount, FieldType.ANSWERED_TYPE);
			posX = x;
			posY = y;
			pictures[posX, posY].SetFieldType(numCount, FieldType.NOT_ANSWERED_TYPE);
		}

		public void Destroy()
		{
			foreach (PictureClass picture in pictures)
				picture.Destroy();
		}
	}
}
