/*
 * Draws a link whose start and end are the same map object as an open circle of radius nCircleSize
 * around (x0,y0), with a filled polygon from pts and a dot. Repaint, highlight and hit testing all
 * work on the circle's bounding square rather than on a segment. Shift does nothing, so a circle
 * is never moved aside.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	public class LinkCircle:LinkLine
	{
		protected int nCircleSize=30;
		/// <summary>
		/// Diameter and squared radius are kept beside the radius; set them through CircleSize so
		/// that all three stay consistent.
		/// </summary>
		protected int nCirCleSize2=60;
		protected int nCircleSizeS=900;
		/// <summary>
		/// Half the gap left open in the circle, in degrees.
		/// </summary>
		protected double angle=30;//degree
		protected int xStart=0,yStart=0,xEnd=0,yEnd=0;
		protected double arrowAngle=70;//degree

		public LinkCircle()
		{
			// Start and end are made the same point.
			px0=px1;
			py0=py1;
		}

		public override bool Highlighted
		{
			get{return base.Highlighted;}
			set
			{
				base.Highlighted=value;
				if(Owner!=null&&!Owner.IsDisposed)
				{
					// The circle's bounding square, widened by one pixel on every side.
					Owner.Invalidate(new Rectangle((int)(x0-nCircleSize)-1,(int)(y0-nCircleSize)-1,
						                                          nCirCleSize2+2,nCirCleSize2+2));
				}
			}
		}
		public override void Draw(Graphics g)
		{
			// The arc starts at 90+angle degrees, clockwise from the x axis, and sweeps
			// 360-2*angle. With 30 it runs 120° to 60°, which leaves a 60° gap centred straight
			// below the centre.
			g.DrawArc(pen,(int)(x0-nCircleSize),(int)(y0-nCircleSize),
								nCirCleSize2,nCirCleSize2,
				                (int)(90+angle),(int)(360-2*angle));
			g.FillPolygon(br,pts);
            g.FillEllipse(br, xEnd - dotSize / 2, yStart - dotSize / 2, dotSize, dotSize);
		}
	    public override void Refresh() 
		{
			if(Owner!=null&&!Owner.IsDisposed)
			{
				Owner.Invalidate(new Rectangle((int)(x0-nCircleSize)-1,(int)(y0-nCircleSize)-1,
                                            nCirCleSize2+2,nCirCleSize2+2));
			}
		}
	    public override void SetEnd(double x,double y)
		{
			// Both ends are moved to the same point before Calculate is called.
			px1=x;
			py1=y;
			px0=x;
			py0=y;
            Calculate();
		}
        public override void Shift() { }
		public override bool HitTest(int x,int y)
		{
			// ht is the squared distance minus the squared radius. A point is a hit when |ht| is
			// below the diameter: with radius 30 the band is 840 to 960, or a distance of about 29
			// to 31 pixels.
			ht=((x-x0)*(x-x0))+((y-y0)*(y-y0))-nCircleSizeS;
			if(ht>(0-nCirCleSize2)&&ht<nCirCleSize2)
			{
				return true;
			}
			return false;
		}
		public int CircleSize
		{
			get{return nCircleSize;}
			set
			{
				nCircleSize=value;
				nCirCleSize2=nCircleSize*2;
				nCircleSizeS=nCircleSize*nCircleSize;
			}
		}
	}
}
