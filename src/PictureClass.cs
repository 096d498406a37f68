/*
 * Places one clickable picture with a caption on a form grid cell, choosing its image from the
 * field class's shared image list by grid position and answer state. The constructor computes the
 * index through SetIcon and lays out the controls only when that index exists. Otherwise the
 * picture box stays unparented and no label is made. SetFieldType later swaps the image in place,
 * and Destroy disposes the controls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MellaVio
{
    class PictureClass
    {
        const int sizeX = 40;
        const int sizeY = 40;
        FieldClass fieldClass;
        private PictureBox picBox;
        private int[] position;
        FieldType fieldType;
        private Label text;

        /// <summary>
        /// Index is x*2 + y*4 + select, with select one higher unless answered; e.g. x=1, y=0,
        /// numCnt=0, not answered gives 3. Returns false and leaves the image unchanged when the
        /// index is past the list end.
        /// </summary>
        private bool SetIcon(int numCnt)
        {
            int select;
            
            if (fieldType == FieldType.ANSWERED_TYPE)
                select = numCnt;
            else
                select = numCnt + 1;
            if (position[0] * 2 + position[1] * 4 + select < fieldClass.imageList.Images.Count)
                picBox.Image = fieldClass.imageList.Images[position[0] * 2 + position[1] * 4 + select];
            else
                return false;
            return true;
        }

        public PictureClass(int x, int y, int maxX, int maxY, FieldType ft, int numCnt, FieldClass fc, string textName, GeneralForm f1)
        {
            double xMod, xOffset, yMod, yOffset;
            Font font;
            fieldClass = fc;

            position = new int[2] { x, y };
            fieldType = ft;
            picBox = new PictureBox();
            if (SetIcon(numCnt))
            {
                picBox.Size = new Size(sizeX, sizeY);
                // Width / maxX is integer division, so 500 / 3 gives 166 before widening to
                // double.
                xMod = f1.Width / maxX;
                xOffset = Convert.ToInt32((xMod - sizeX) / 2);
                yMod = f1.Height / maxY;
                yOffset = (yMod - sizeY) / 2;
                // Centres the box in its cell, then lifts it 20 pixels.
                picBox.Location = new Point(Convert.ToInt32((xMod * position[0]) + xOffset), Convert.ToInt32((yMod * position[1]) + yOffset - 20));
                picBox.Name = "p" + Convert.ToString(y * 2 + x);
                picBox.SizeMode = PictureBoxSizeMode.CenterImage;
                picBox.BackColor = Color.White;
                picBox.Visible = true;
                picBox.Click += new EventHandler(f1.picBox_Click);
                picBox.MouseDown += new MouseEventHandler(f1.picBox_MouseDown);
                picBox.Parent = f1;

                text = new Label();
                text.Text = textName;
                text.Visible = true;
                // The caption starts 35 pixels left of the picture and is 70 wider, so it stays
                // centred below it.
                text.Location = new Point(picBox.Left - 35, picBox.Top + picBox.Height - 3);
                text.Size = new Size(picBox.Width + 70, 43);
                font = new Font("Tahoma", 10, FontStyle.Regular);
                text.Font = font;
                text.TextAlign = ContentAlignment.TopCenter;
                text.Parent = f1;
            }

        }

        public void SetFieldType(int numCnt, FieldType ft)
        {
            fieldType = ft;
            SetIcon(numCnt);
        }

        public void SetVisibleType(bool type)
        {
            picBox.Visible = type;
        }

        public bool IsPictVisible()
        {
            // False when SetIcon failed in the constructor, since the box then never got a parent.
            if (picBox.Parent != null && picBox.Visible == true)
                return true;
            else
                return false;
        }

        public void Destroy()
        {
            // The picture box is disposed only when it holds an image.
            if (picBox.Image != null)
                picBox.Dispose();
            if (text != null)
            {
                text.Font.Dispose();
                text.Dispose();
            }
        }
    }
}
