/*
 * Draws a state flow chart into a GDI+ Graphics: each render method builds an Optimize, orders its
 * state list, stacks one shape per state down the image centre, then draws each transition as a
 * short vertical link or as a loop beside the column. Both render methods read all styling from an
 * Appear object and may widen its bar width and return false before drawing any shapes.
 * RenderArrow draws every arrow head and reads the iArrowSize field, which each render method sets
 * first. The class also has colour string helpers, a crossing counter and a per-state count of
 * incoming and outgoing links.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	/// <summary>
	/// Holds no chart data of its own; each render call rebuilds the graph from a new Optimize
	/// instance.
	/// </summary>
	public class Graph
	{
		#region 整型变量
		/// <summary>
		/// Arrow head length in pixels, read by RenderArrow. The initializer value is only used
		/// until a render method overwrites it.
		/// </summary>
		private int iArrowSize=15;
		#endregion

		#region 构造函数
		public Graph(){}//构造函数
		#endregion

		/***********************************************************************************************
		** 方法名称:CountCrossPoint	
		** 功能描述:检查状态流程图中是否有交叉线 			
		** 输 入:  Optimize StateGraph:优化后的状态流程图	
		** 输 出:	int :交叉线的数目	
		** 全局变量:NULL		
		** 调用模块:NULL	
		** 开发日期: 2004/06/15				
		***********************************************************************************************/
		private int CountCrossPoint(Optimize StateGraph)
		{
			//检测交叉线
			int intCrossed=0;
			// Looks at each unordered pair of transitions once; j starts after i. Each pair with
			// an interleaving span adds one to the count.
			for(int i=0;i<StateGraph.m_aryTransitions.Count-1;i++)
			{
				for(int j=i+1;j<StateGraph.m_aryTransitions.Count;j++)
				{
					int index_OrigState=0;
					int index_DestState=0;
					int index_OrigState2=0;
					int index_DestState2=0;

					// Only pairs that go the same way by state ID are compared, both to a higher
					// ID or both to a lower one. The comparison uses IDs, not list positions.
					if(((Transition)StateGraph.m_aryTransitions[i]).GetDestStateID()>((Transition)StateGraph.m_aryTransitions[i]).GetOrigStateID()&&((Transition)StateGraph.m_aryTransitions[j]).GetDestStateID()>((Transition)StateGraph.m_aryTransitions[j]).GetOrigStateID()
						||((Transition)StateGraph.m_aryTransitions[i]).GetDestStateID()<((Transition)StateGraph.m_aryTransitions[i]).GetOrigStateID()&&((Transition)StateGraph.m_aryTransitions[j]).GetDestStateID()<((Transition)StateGraph.m_aryTransitions[j]).GetOrigStateID())
					{
						// Turns each endpoint ID into a 1-based position in m_aryStates. An ID
						// that is not found keeps position 0.
						for(int k=0;k<StateGraph.m_aryStates.Count;k++)
						{
							if(((Transition)StateGraph.m_aryTransitions[i]).GetOrigStateID()==((State)StateGraph.m_aryStates[k]).GetStateId()) index_OrigState=k+1;
							if(((Transition)StateGraph.m_aryTransitions[i]).GetDestStateID()==((State)StateGraph.m_aryStates[k]).GetStateId()) index_DestState=k+1;
							if(((Transition)StateGraph.m_aryTransitions[j]).GetOrigStateID()==((State)StateGraph.m_aryStates[k]).GetStateId()) index_OrigState2=k+1;
							if(((Transition)StateGraph.m_aryTransitions[j]).GetDestStateID()==((State)StateGraph.m_aryStates[k]).GetStateId()) index_DestState2=k+1;
						}

						// When the first span runs downward, both spans are reversed so they are
						// compared as ranges. The second span is swapped along with the first
						// because the two share a direction.
						if(index_OrigState>index_DestState)
						{
							int temp=0;
							temp=index_OrigState;
							index_OrigState=index_DestState;
							index_DestState=temp;//交换两个变量，使起始端的序号最小
							temp=index_OrigState2;
							index_OrigState2=index_DestState2;
							index_DestState2=temp;
						}
						// Counts a crossing when one endpoint lies strictly inside the other span
						// and the other endpoint lies strictly outside it. Spans (1,3) and (2,4)
						// match the second clause: 3 lies between 2 and 4, and 1 < 2. Nested spans
						// (1,4) and (2,3), or spans that share an endpoint, match no clause.
						if((index_OrigState>index_OrigState2&&index_OrigState<index_DestState2&&(index_DestState<index_OrigState2||index_DestState>index_DestState2))
							||(index_DestState>index_OrigState2&&index_DestState<index_DestState2&&(index_OrigState<index_OrigState2||index_OrigState>index_DestState2))
							||(index_OrigState2>index_OrigState&&index_OrigState2<index_DestState&&(index_DestState2<index_OrigState||index_DestState2>index_DestState))
							||(index_DestState2>index_OrigState&&index_DestState2<index_DestState&&(index_OrigState2<index_OrigState||index_OrigState2>index_DestState)))
							intCrossed++;
					}
				}
			}
			return intCrossed;
		}
		/***********************************************************************************************
		** 方法名称:GetColorString	
		** 功能描述:获取颜色"#XXXXXX"格式的字符串 			
		** 输 入:  Color color:颜色	
		** 输 出:	string :颜色"#XXXXXX"格式的字符串	
		** 全局变量:NULL		
		** 调用模块:NULL	
		** 开发日期: 2004/06/15				
		***********************************************************************************************/
		private string GetColorString(Color color)
		{
			string strColor="";
			try
			{
				// ToArgb is a signed int, so an opaque colour formats as eight hex digits with the
				// alpha byte first. Color.Red gives "ffff0000", which becomes "#FF0000".
				strColor=Convert.ToString(color.ToArgb(),16);
				// Skips the two alpha digits. With alpha below 0x10 the hex text has fewer digits;
				// alpha 0 leaves six digits, Substring throws, and the catch returns "".
				strColor="#"+strColor.Substring(2,6).ToUpper();
			}
			catch(Exception e)
			{
				string msg=e.Message;
				strColor="";
			}
			return strColor;
		}
		/***********************************************************************************************
		** 方法名称:RenderGraphics	
		** 功能描述:绘制矩形 			
		** 输 入:  Graphics g 引用 Graphics 类对象	
		** 输 出:	bool    绘制成功返回 true  否则返回false	
		** 全局变量:NULL		
		** 调用模块:Optimize.OptimizeStateList()	
		** 开发日期: 2004/04/19				
		***********************************************************************************************/
		public bool RenderGraphics(Appear Appear,Graphics g)
		{
			
			//环境初始化
			Optimize StateGraph=new Optimize();
			// Every call rebuilds the graph from a new Optimize, so the states and transitions are
			// read fresh each time.
			StateGraph.OptimizeStateList();

			// Sets the shared arrow size before any RenderArrow call in this method. The
			// line-width term is added further down.
			iArrowSize=10;
			int iArcL=30;
			int iArcR=30;
			int iArrowIncrease=15;
			int iArrowTop=45;
			int iLeftIndent;
			int iArrowNumber=100;
			
			iArrowNumber=0;

			//外观初始化
			
			float iFontSize;			
			int iBarWidth;			
			int iBarHeight;		
			int iBarDistance;					
			float iBarBorder;
			float iLineWide;
			
			int iImageWidth;
			//取出属性的副本
			Appear ApperCheck=Appear;	
			string sFontFamily=ApperCheck.GetFontFamily();
			iFontSize=ApperCheck.GetFontSize();				//获取字体大小
			System.Drawing.Color FontColor=ApperCheck.GetFontColor();		//获取字体色彩
			System.Drawing.Color BarColor=ApperCheck.GetBarColor();			//获取框体颜色
			iBarWidth=ApperCheck.GetBarWidth();				//获取框体宽度
			iBarHeight=ApperCheck.GetBarHeight();				//获取框体高度			
			iBarDistance=ApperCheck.GetBarDistance();			//获取框体间距				
			string sBarShape=ApperCheck.GetBarShape();				//获取框体边框形状
			iBarBorder=ApperCheck.GetBarBorder();				//获取框体边框大小
			System.Drawing.Color BarBackColor=ApperCheck.GetBarBackColor();		//获取框背景色
			iLineWide=ApperCheck.GetLineWide();				//获取线宽
			string sLineShape=ApperCheck.GetLineShape();				//获取线型
			string sArrowType=ApperCheck.GetArrowType();	    			//获取箭头类型
			System.Drawing.Color LineColor=ApperCheck.GetLineColor();		//获取线条颜色
			System.Drawing.Color BackgroundColor=ApperCheck.GetBackgroundColor();	//获取背景颜色


			// The background is cleared even when the method returns false after widening the
			// bars.
			g.Clear(BackgroundColor);

			//设置画图质量
			g.SmoothingMode=SmoothingMode.HighQuality;
			g.InterpolationMode=InterpolationMode.HighQualityBicubic;
			g.CompositingQuality=CompositingQuality.HighQuality;

		
			iImageWidth=ApperCheck.GetImageWidth();							
			// Centres the bar column in the image. An image width of 400 and a bar width of 120
			// give a left edge at 140.
			iLeftIndent=iImageWidth/2-iBarWidth/2;
			// The cast applies before the division, so a line width of 3.0 adds 1 and gives an
			// arrow size of 11.
			iArrowSize=iArrowSize+(int)iLineWide/2;
			
			// The row pitch is the bar height plus this gap. Row i starts at y = 20 + (iBarHeight
			// + iArrowIncrease) * i.
			iArrowIncrease=iBarDistance;
			// Vertical centre of the first bar. Adding (position - 1) * pitch gives the centre of
			// any later row.
			iArrowTop=20+iBarHeight/2;
			// Sets the starting loop widths on the left and right. Each loop that is drawn
			// increases the matching width.
			iArcL=iBarHeight;
			iArcR=iBarHeight;
			

			//创建对象工具
			Font MyFont=new Font(sFontFamily,iFontSize,FontStyle.Bold);
			Pen StatePen=new Pen(BarColor,iBarBorder);					//定义状态矩形边框				
			Pen LinePen=new Pen(LineColor,iLineWide);					//定义转移的线
			SolidBrush MyBrushFont=new SolidBrush(FontColor);		//字体画刷
			SolidBrush MyBrushBarBack=new SolidBrush(BarBackColor);	//状态背景画刷
			Rectangle r=new Rectangle(iLeftIndent,20,iBarWidth,iBarHeight);				//状态矩形定义
			LinearGradientBrush MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,160F,true);		//背景云彩

			//设置框体外形类型
			EnumBarShape BarShape=EnumBarShape.Rectangle;
			// Shape names that do not match keep the Rectangle default. The two switches below
			// likewise keep Triangle and Beeline.
			switch(sBarShape)
			{
				case "Rectangle":
					BarShape=EnumBarShape.Rectangle;
					break;
				case "Ellipse":
					BarShape=EnumBarShape.Ellipse;
					break;						
				case "Lozenge":
					BarShape=EnumBarShape.Lozenge;
					break;						
			}

			//设置箭头的类型
			EnumArrowType ArrowType=EnumArrowType.Triangle;
			switch(sArrowType)
			{
				case "Line":
					ArrowType=EnumArrowType.Line;
					break;
				case "Triangle":
					ArrowType=EnumArrowType.Triangle;
					break;
			}
			//设置转移线的类型
			EnumLineType LineType=EnumLineType.Beeline;
			switch(sLineShape)
			{
				case "Beeline":
					LineType=EnumLineType.Beeline;
					break;
				case "Arc":
					LineType=EnumLineType.Arc;
					break;
			}
						

			//try to widen the bar
			for(int i=0;i<StateGraph.m_aryStates.Count;i++)
			{
				// Compares each name with the running bar width, which only grows. The first bar
				// width assigned inside the branch is always replaced by the scaled value.
				string strStateName=((State)StateGraph.m_aryStates[i]).GetStateName();
				SizeF sizeF=g.MeasureString(strStateName,MyFont);
				int iRealWidth=(int)sizeF.Width;
				if(iRealWidth>iBarWidth)
				{
					iBarWidth=iRealWidth+(int)(2*iBarBorder);
					if(BarShape==EnumBarShape.Lozenge)
					{
						// Scales the text width by (n+4)/n, or by (n+2)/n for other shapes, where
						// n is the name length. A 4-character name 80 px wide with a border of 2
						// gives 164 px for a lozenge and 124 px otherwise.
						iBarWidth=(int)((strStateName.Length+4)*1.0/strStateName.Length*iRealWidth)+(int)(2*iBarBorder);
					}
					else
					{
						iBarWidth=(int)((strStateName.Length+2)*1.0/strStateName.Length*iRealWidth)+(int)(2*iBarBorder);
						
					}
				}			
			}
			// Stores the wider width in Appear and stops before drawing any state. Another call
			// with the same Appear and unchanged names reads the stored width, every name then
			// fits, and the chart is drawn.
			if(iBarWidth>Appear.GetBarWidth())
			{
				Appear.SetBarWidth(iBarWidth);
				return false;
			}
			//图形的绘制
			for(int i=0;i<StateGraph.m_aryStates.Count;i++)
			{				 
				// Every shape fills the same bounding box for its row. A new gradient brush covers
				// each row so the shading starts at that bar.
				switch(BarShape)
				{
					case EnumBarShape.Rectangle:
						r=new Rectangle(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,160F,true);
						g.FillRectangle(MyLGBrush,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						g.DrawRectangle(StatePen,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						break;
					case EnumBarShape.Ellipse:
						r=new Rectangle(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,160F,true);
						g.FillEllipse(MyLGBrush,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						g.DrawEllipse(StatePen,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						break;
					case EnumBarShape.Lozenge:						
						Point[] pts=new Point[4];
						// The four diamond points are the top, right, bottom and left midpoints of
						// the row box.
						pts[0]=new Point(iLeftIndent+iBarWidth/2,20+(iBarHeight+iArrowIncrease)*i);
						pts[1]=new Point(iLeftIndent+iBarWidth,20+(iBarHeight+iArrowIncrease)*i+iBarHeight/2);
						pts[2]=new Point(iLeftIndent+iBarWidth/2,20+(iBarHeight+iArrowIncrease)*i+iBarHeight);
						pts[3]=new Point(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i+iBarHeight/2);
						r=new Rectangle(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,160F,true);
						g.FillPolygon(MyLGBrush,pts);
						g.DrawPolygon(StatePen,pts);
						break;
				}							
			}


			// Centres each name in its bar, shifted 2 px right, and vertically in its row.
			for(int i=0;i<StateGraph.m_aryStates.Count;i++)
			{	
				string strStatesName=((State)StateGraph.m_aryStates[i]).GetStateName();
				SizeF sizeF=g.MeasureString(strStatesName,MyFont);
			
				int iStateNameWidth=(int)sizeF.Width;
				int iStateNameHeight=(int)g.MeasureString(strStatesName,MyFont).Height;
				g.DrawString(strStatesName,MyFont,MyBrushFont,iLeftIndent+(iBarWidth-iStateNameWidth)/2+2,20+iBarHeight/2-iStateNameHeight/2+(iArrowIncrease+iBarHeight)*i);
			}
	
			/*---------------------------------------------------分析每一个转移线路------------------------------*/
			for(int i=StateGraph.m_aryTransitions.Count-1;i>=0;i--)
			{
				// Walks the transitions from last to first. The loop widths grow in that order, so
				// later list entries get the inner loops.
				int S1=((Transition)StateGraph.m_aryTransitions[i]).GetOrigStateID();
				int index_OrigState=0;
				int index_DestState=0;

				//查出终止状态和转移使用的状态的原始位置
				for(int j=0;j<StateGraph.m_aryStates.Count;j++)
				{
					// Finds the 1-based list positions of both endpoints. Because of the else, a
					// transition whose two IDs are equal only sets the origin position.
					if(((Transition)StateGraph.m_aryTransitions[i]).GetOrigStateID()==((State)StateGraph.m_aryStates[j]).GetStateId())
						index_OrigState=j+1;
					else if(((Transition)StateGraph.m_aryTransitions[i]).GetDestStateID()==((State)StateGraph.m_aryStates[j]).GetStateId())
						index_DestState=j+1;
				}

				//向上一个
				if(index_DestState-index_OrigState==1)
				{
					//开始->...->开始 不绘制线头
					if(index_OrigState!=0)
					{
						// A link to the next row runs from the bottom edge of the origin bar to
						// the top edge of the next bar, 10 px left of centre. Links back up sit 10
						// px right of centre, so the two directions never overlap.
						g.DrawLine(LinePen,new Point(iLeftIndent+(iBarWidth-20)/2,20+iBarHeight+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent+(iBarWidth-20)/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight)));						
						RenderArrow(iLeftIndent+(iBarWidth-20)/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight),EnumDirection.Down,LineColor,ArrowType,g);
					}
					else
					{
						// Position 0 means the origin ID is not among the states. With the
						// destination in row 1, this draws a centred entry line that ends on top
						// of the first bar.
						g.DrawLine(LinePen,new Point(iLeftIndent+iBarWidth/2,20+iBarHeight+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent+iBarWidth/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight)));						
						RenderArrow(iLeftIndent+iBarWidth/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight),EnumDirection.Down,LineColor,ArrowType,g);
					}
				}				
				//向下一个
				else if(index_DestState-index_OrigState==-1)
				{
					// Runs from the top of the origin bar up to the bottom of the row above. The
					// arrow tip touches that upper bar.
					g.DrawLine(LinePen,new Point(iLeftIndent+(iBarWidth+20)/2,20+(index_DestState)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent+(iBarWidth+20)/2,20+iBarHeight+(index_DestState-1)*(iArrowIncrease+iBarHeight)));						
					RenderArrow(iLeftIndent+(iBarWidth+20)/2,20+iBarHeight+(index_DestState-1)*(iArrowIncrease+iBarHeight),EnumDirection.Up,LineColor,ArrowType,g);
					iArrowNumber=iArrowNumber+1;
				}
				//向上超过一个
				else if(index_DestState-index_OrigState>1)
				{
					// A jump of more than one row forward in the list is drawn on the left side.
					// It runs from the origin bar's centre height to the destination's centre
					// height, and the arrow tip touches the destination's left edge.
					if(LineType==EnumLineType.Arc)
					{
						// GDI+ measures angles clockwise from the x axis, so sweeping 180 degrees
						// from 90 draws the left half of an ellipse. Its right edge lies on the
						// bar's left side.
						g.DrawArc(LinePen,iLeftIndent-iArcL,iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight),2*iArcL,(index_DestState-index_OrigState)*(iArrowIncrease+iBarHeight),90,180);
					}
					else
					{
						g.DrawLine(LinePen,new Point(iLeftIndent,iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent-iArcL,iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight)));
						g.DrawLine(LinePen,new Point(iLeftIndent-iArcL,iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent-iArcL,iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight)));
						g.DrawLine(LinePen,new Point(iLeftIndent-iArcL,iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent,iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight)));
					}
					RenderArrow(iLeftIndent,iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight),EnumDirection.Right,LineColor,ArrowType,g);
					// Each left loop is drawn 15 px wider than the one before, so nested loops
					// stay apart.
					iArcL=iArcL+15;
				}
				//向下超过一个
				else if(index_DestState-index_OrigState<0)
				{
					// Every other backward transition, one that skips at least one row, is drawn
					// on the right. It uses the right half of the ellipse (start 270, sweep 180)
					// and a left-pointing arrow at the destination's right edge.
					if(LineType==EnumLineType.Arc)
					{			
						g.DrawArc(LinePen,iLeftIndent+iBarWidth-iArcR,iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight),2*iArcR,(index_OrigState-index_DestState)*(iArrowIncrease+iBarHeight),270,180);
					}
					else
					{
						g.DrawLine(LinePen,new Point(iBarWidth+iLeftIndent,20+iBarHeight/2+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent+iBarWidth+iArcR,20+iBarHeight/2+(index_OrigState-1)*(iArrowIncrease+iBarHeight)));						
						g.DrawLine(LinePen,new Point(iBarWidth+iLeftIndent+iArcR,20+iBarHeight/2+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iBarWidth+iLeftIndent+iArcR,20+iBarHeight/2+(index_DestState-1)*(iArrowIncrease+iBarHeight)));
						// The first y here equals the others because iArrowTop is 20 +
						// iBarHeight/2.
						g.DrawLine(LinePen,new Point(iBarWidth+iLeftIndent+iArcR,iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight)),new Point(iBarWidth+iLeftIndent,20+iBarHeight/2+(index_DestState-1)*(iArrowIncrease+iBarHeight)));
					}
					RenderArrow(iLeftIndent+iBarWidth,20+iBarHeight/2+(index_DestState-1)*(iArrowIncrease+iBarHeight),EnumDirection.Left,LineColor,ArrowType,g);
					iArrowNumber=iArrowNumber+1;
					iArcR=iArcR+15;
				}
			}

			//释放资源
			MyBrushBarBack.Dispose();
			// The gradient brushes made for each shape are not part of this dispose list.
			StatePen.Dispose();
			LinePen.Dispose();
			MyBrushFont.Dispose();
			MyFont.Dispose();
			ApperCheck=null;

			return true;

		}

		/***********************************************************************************************
		** 方法名称:RenderGraphics1	
		** 功能描述:绘制矩形(算法2); 	
		** 输 入:  Graphics g 引用 Graphics 类对象	
		** 输 出:	bool    绘制成功返回 true  否则返回false	
		** 全局变量:NULL		
		** 调用模块:Optimize.OptimizeStateList()	
		** 开发日期: 2004/04/19				
		***********************************************************************************************/
		public bool RenderGraphics1(Appear Appear,Graphics g)
		{
			
			//环境初始化
			Optimize StateGraph=new Optimize();
			// Does the same job as RenderGraphics but spreads each loop's end points vertically
			// within a bar. The spread uses the per-state link counts built below.
			StateGraph.OptimizeStateList();

			// Base arrow size for this layout. One third of the line width is added once the
			// appearance is read.
			iArrowSize=9;
			int iArcL=10;
			int iArcR=10;
			int iArrowIncrease=45;
			int iArrowTop;
			int iLeftIndent;
			int iArrowNumber=100;
			
			iArrowNumber=0;

			//外观初始化
			float iFontSize;			
			int iBarWidth;			
			int iBarHeight;		
			int iBarDistance;					
			float iBarBorder;
			float iLineWide;
			int iImageWidth;

			//计算转移线经过的状态数
			int iStateCount=StateGraph.m_aryStates.Count;
			// Rows are indexed directly by sequence ID, so there are iStateCount + 1 rows. Column
			// 0 counts forward jumps leaving a state, column 1 forward jumps arriving, column 2
			// backward jumps leaving, and column 3 backward jumps arriving.
			int iTransCount=StateGraph.m_aryTransitions.Count;
			int[][] LeftCount=new int[iStateCount+1][];
			for(int i=0;i<iStateCount+1;i++)
			{
				LeftCount[i]=new int[4];
			}
			int j,k,l;
			// Only jumps of two or more positions are counted, since those are the ones drawn as
			// side loops. Transitions whose origin ID is 0 are left out.
			for(j=0;j<iTransCount;j++)
			{
				if(((Transition)StateGraph.m_aryTransitions[j]).GetOrigStateID()!=0)
				{
					k=StateGraph.GetSequenceIdByStateId(((Transition)StateGraph.m_aryTransitions[j]).GetOrigStateID());
					l=StateGraph.GetSequenceIdByStateId(((Transition)StateGraph.m_aryTransitions[j]).GetDestStateID());
					if(k>l+1)
					{
						LeftCount[k][2]++;
						LeftCount[l][3]++;	 
					}
					if(k+1<l)
					{
						LeftCount[k][0]++;	
						LeftCount[l][1]++;	 
					}
				}
			}
			// With no transitions the rows are filled from each state's position instead, and only
			// column 0 is clamped at zero. The drawing loop runs once per transition, so these
			// rows are never read for drawing.
			if(iTransCount==0)
			{
				for(int v=0;v<iStateCount;v++)
				{
					LeftCount[v+1][0]=iStateCount-v-2;
					LeftCount[v+1][1]=v-1;
					LeftCount[v+1][2]=v-1;
					LeftCount[v+1][3]=iStateCount-v-2;
					for(int z=0;z<4;z++)
					{
						if(LeftCount[v+1][0]<0)LeftCount[v+1][0]=0;
					}
				}
			}
			//线路写入一个新的数组中
			int[][] LeftCount2=new int[iStateCount+1][];
			// LeftCount keeps the original totals, while LeftCount2 is counted down as each loop
			// end is placed. The remaining count picks how far that end sits from the bar centre.
			for(int h=0;h<iStateCount+1;h++)
			{
				LeftCount2[h]=new int[4];
			}
			for(int m=1;m<=iStateCount;m++)
			{
				for(int n=0;n<4;n++)
				{
					LeftCount2[m][n]=LeftCount[m][n];
				}
			}			

			//设置箭头密度计算常量alpha betha
			double alpha=3.0/2;
			// Fixes the spread factors. An end with n loops still to place sits at (2^n - 1) /
			// 2^(n+1) * alpha of half the bar height from centre: 0.375 for n = 1, 0.5625 for n =
			// 2, 0.65625 for n = 3. The value never reaches 0.75, so every end stays inside the
			// bar.
			double betha=3.0/4;



			//取出属性的副本
			Appear ApperCheck=Appear;	
			string sFontFamily=ApperCheck.GetFontFamily();
			iFontSize=ApperCheck.GetFontSize();				//获取字体大小
			System.Drawing.Color FontColor=ApperCheck.GetFontColor();		//获取字体色彩
			System.Drawing.Color BarColor=ApperCheck.GetBarColor();			//获取框体颜色
			iBarWidth=ApperCheck.GetBarWidth();				//获取框体宽度
			iBarHeight=ApperCheck.GetBarHeight();				//获取框体高度			
			iBarDistance=ApperCheck.GetBarDistance();			//获取框体间距				
			string sBarShape=ApperCheck.GetBarShape();				//获取框体边框形状
			iBarBorder=ApperCheck.GetBarBorder();				//获取框体边框大小
			System.Drawing.Color BarBackColor=ApperCheck.GetBarBackColor();		//获取框背景色
			iLineWide=ApperCheck.GetLineWide();				//获取线宽
			string sLineShape=ApperCheck.GetLineShape();				//获取线型
			string sArrowType=ApperCheck.GetArrowType();				//获取箭头类型
			System.Drawing.Color LineColor=ApperCheck.GetLineColor();		//获取线条颜色
			System.Drawing.Color BackgroundColor=ApperCheck.GetBackgroundColor();	//获取背景颜色


			g.Clear(BackgroundColor);

			//设置画图质量
			g.SmoothingMode=SmoothingMode.HighQuality;
			g.InterpolationMode=InterpolationMode.HighQualityBicubic;
			g.CompositingQuality=CompositingQuality.HighQuality;

		
			iImageWidth=ApperCheck.GetImageWidth();							
			iLeftIndent=iImageWidth/2-iBarWidth/2;
			// As above, the cast comes first, so a line width of 3.0 adds 1 and gives an arrow
			// size of 10.
			iArrowSize=iArrowSize+(int)iLineWide/3;
			
			iArrowIncrease=iBarDistance;
			iArrowTop=20+iBarHeight/2;
			// Loops here start at half the bar height. They widen by span, not by count.
			iArcL=iBarHeight/2;
			iArcR=iBarHeight/2;

			//创建对象工具
			Font MyFont=new Font(sFontFamily,iFontSize,FontStyle.Bold);
			Pen StatePen=new Pen(BarColor,iBarBorder);					//定义状态矩形边框				
			Pen LinePen=new Pen(LineColor,iLineWide);					//定义转移的线
			SolidBrush MyBrushFont=new SolidBrush(FontColor);			//字体画刷
			SolidBrush MyBrushBarBack=new SolidBrush(BarBackColor);			//状态背景画刷
			Rectangle r=new Rectangle(iLeftIndent,20,iBarWidth,iBarHeight);		//状态矩形定义
			LinearGradientBrush MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,160F,true);//背景云彩
			
			//设置框体外形类型
			EnumBarShape BarShape=EnumBarShape.Rectangle;
			switch(sBarShape)
			{
				case "Rectangle":
					BarShape=EnumBarShape.Rectangle;
					break;
				case "Ellipse":
					BarShape=EnumBarShape.Ellipse;
					break;					
				case "Lozenge":
					BarShape=EnumBarShape.Lozenge;
					break;					
			}
			
			//设置箭头的类型
			EnumArrowType ArrowType=EnumArrowType.Triangle;
			switch(sArrowType)
			{
				case "Line":
					ArrowType=EnumArrowType.Line;
					break;
				case "Triangle":
					ArrowType=EnumArrowType.Triangle;
					break;
			}
			//设置转移线的类型
			EnumLineType LineType=EnumLineType.Beeline;
			switch(sLineShape)
			{
				case "Beeline":
					LineType=EnumLineType.Beeline;
					break;
				case "Arc":
					LineType=EnumLineType.Arc;
					break;
			}
						

			//拓展框体大小
			for(int i=0;i<StateGraph.m_aryStates.Count;i++)
			{
				string strStateName=((State)StateGraph.m_aryStates[i]).GetStateName();
				int iRealWidth=(int)g.MeasureString(strStateName,MyFont).Width;
				if(iRealWidth>iBarWidth)
				{
					iBarWidth=iRealWidth+(int)(2*iBarBorder);
					if(BarShape==EnumBarShape.Lozenge)
					{
						iBarWidth=(int)((strStateName.Length+4)*1.0/strStateName.Length*iRealWidth)+(int)(2*iBarBorder);
					}
					else
					{
						iBarWidth=(int)((strStateName.Length+2)*1.0/strStateName.Length*iRealWidth)+(int)(2*iBarBorder);
						
					}
				}			
			}
			// Same widening and early return as RenderGraphics. The rectangle gradient below uses
			// 180 degrees, and the other shapes use 160.
			if(iBarWidth>Appear.GetBarWidth())
			{
				Appear.SetBarWidth(iBarWidth);
				return false;
			}
			//图形的绘制
			for(int i=0;i<StateGraph.m_aryStates.Count;i++)
			{				 
				switch(BarShape)
				{
					case EnumBarShape.Rectangle:
						r=new Rectangle(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,180F,true);
						g.FillRectangle(MyLGBrush,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						g.DrawRectangle(StatePen,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						break;
					case EnumBarShape.Ellipse:
						r=new Rectangle(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,160F,true);
						g.FillEllipse(MyLGBrush,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						g.DrawEllipse(StatePen,iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						break;
					case EnumBarShape.Lozenge:						
						Point[] pts=new Point[4];
						pts[0]=new Point(iLeftIndent+iBarWidth/2,20+(iBarHeight+iArrowIncrease)*i);
						pts[1]=new Point(iLeftIndent+iBarWidth,20+(iBarHeight+iArrowIncrease)*i+iBarHeight/2);
						pts[2]=new Point(iLeftIndent+iBarWidth/2,20+(iBarHeight+iArrowIncrease)*i+iBarHeight);
						pts[3]=new Point(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i+iBarHeight/2);
						r=new Rectangle(iLeftIndent,20+(iBarHeight+iArrowIncrease)*i,iBarWidth,iBarHeight);
						MyLGBrush=new LinearGradientBrush(r,BarBackColor,Color.White,160F,true);
						g.FillPolygon(MyLGBrush,pts);
						g.DrawPolygon(StatePen,pts);
						break;
				}							
			}
			

			for(int i=0;i<StateGraph.m_aryStates.Count;i++)
			{	
				string strStatesName=((State)StateGraph.m_aryStates[i]).GetStateName();
			
				int iStateNameWidth=(int)g.MeasureString(strStatesName,MyFont).Width;
				int iStateNameHeight=(int)g.MeasureString(strStatesName,MyFont).Height;
				g.DrawString(strStatesName,MyFont,MyBrushFont,iLeftIndent+(iBarWidth-iStateNameWidth)/2+2,20+iBarHeight/2-iStateNameHeight/2+(iArrowIncrease+iBarHeight)*i);
			}
	
			

			//分析每一个转移线路
			int iTmpLeft=1;int iTmpRight=1;
			// iTmpLeft and iTmpRight hold the largest span drawn so far on each side. They start
			// at 1, so the first loop always widens.
			for(int i=StateGraph.m_aryTransitions.Count-1;i>=0;i--)
			{
				int index_OrigState=0;
				int index_DestState=0;

				//查出终止状态和转移使用的状态的原始位置
				for(j=0;j<StateGraph.m_aryStates.Count;j++)
				{
					if(((Transition)StateGraph.m_aryTransitions[i]).GetOrigStateID()==((State)StateGraph.m_aryStates[j]).GetStateId())
						index_OrigState=j+1;
					else if(((Transition)StateGraph.m_aryTransitions[i]).GetDestStateID()==((State)StateGraph.m_aryStates[j]).GetStateId())
						index_DestState=j+1;
				}
				
				//向上一个
				if(index_DestState-index_OrigState==1)
				{
					//开始->...->开始 不绘制线头
					if(index_OrigState!=0)
					{
						g.DrawLine(LinePen,new Point(iLeftIndent+(iBarWidth-20)/2,20+iBarHeight+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent+(iBarWidth-20)/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight)));						
						RenderArrow(iLeftIndent+(iBarWidth-20)/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight),EnumDirection.Down,LineColor,ArrowType,g);
					}
					else
					{
						g.DrawLine(LinePen,new Point(iLeftIndent+iBarWidth/2,20+iBarHeight+(index_OrigState-1)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent+iBarWidth/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight)));						
						RenderArrow(iLeftIndent+iBarWidth/2,20+(index_OrigState)*(iArrowIncrease+iBarHeight),EnumDirection.Down,LineColor,ArrowType,g);
					}
				}		
				//向下一个
				else if(index_DestState-index_OrigState==-1)
				{
					g.DrawLine(LinePen,new Point(iLeftIndent+(iBarWidth+20)/2,20+(index_DestState)*(iArrowIncrease+iBarHeight)),new Point(iLeftIndent+(iBarWidth+20)/2,20+iBarHeight+(index_DestState-1)*(iArrowIncrease+iBarHeight)));						
					RenderArrow(iLeftIndent+(iBarWidth+20)/2,20+iBarHeight+(index_DestState-1)*(iArrowIncrease+iBarHeight),EnumDirection.Up,LineColor,ArrowType,g);
					iArrowNumber=iArrowNumber+1;
				}
				//向上跨越一个或多个节点
				else if(index_DestState-index_OrigState>1)
				{
					// Reads how many forward loops are still unplaced at the origin and at the
					// destination, before this loop is counted down.
					int iTmpL=LeftCount2[index_OrigState][0];
					int iTmpR=LeftCount2[index_DestState][1];
					int iArrowTop1=0;
					int iArrowTop2=0;
					double dTmp1=(Math.Pow(2,iTmpL)-1)/(Math.Pow(2,iTmpL+1))*alpha;
					double dTmp2=(Math.Pow(2,iTmpR)-1)/(Math.Pow(2,iTmpR+1))*alpha;

					// More leaving than arriving: the origin end uses one level less (n - 1). The
					// last remaining one sits exactly at the centre, and the rest are pushed
					// downward.
					if(LeftCount[index_OrigState][0]>LeftCount[index_OrigState][1])
					{
						iArrowTop1=iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight);
						if(iTmpL!=1)
						{
							dTmp1=(Math.Pow(2,iTmpL-1)-1)/(Math.Pow(2,iTmpL))*alpha;
							iArrowTop1=iArrowTop1+(int)(iBarHeight/2.0*(dTmp1));
						}
						LeftCount2[index_OrigState][0]-=1;
					}
					else if(LeftCount[index_OrigState][0]<LeftCount[index_OrigState][1])
					{
						// Fewer leaving than arriving: the end sits below centre at the n-level
						// offset. With a 40 px bar and n = 2, this is 20 * 0.5625, which rounds
						// down to 11 px.
						iArrowTop1=iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight);
						dTmp1=(Math.Pow(2,iTmpL)-1)/(Math.Pow(2,iTmpL+1))*alpha;
						iArrowTop1=iArrowTop1+(int)(iBarHeight/2.0*(dTmp1));
						LeftCount2[index_OrigState][0]-=1;
					}
					else if(LeftCount[index_OrigState][0]==LeftCount[index_OrigState][1])
					{
						iArrowTop1=iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight);
						dTmp1=(Math.Pow(2,iTmpL)-1)/(Math.Pow(2,iTmpL+1))*alpha;
						// When the counts tie and one end remains, the offset is scaled by betha.
						// For n = 1 this gives 0.375 * 0.75 = 0.28125 of half the bar height.
						if(LeftCount2[index_OrigState][0]==1)dTmp1=dTmp1*betha;

						iArrowTop1=iArrowTop1+(int)(iBarHeight/2.0*(dTmp1));

						LeftCount2[index_OrigState][0]-=1;
					}
					// Mirrors the origin rules for the destination end, subtracting the offset.
					// Forward loops therefore leave below a bar's centre and arrive above it.
					if(LeftCount[index_DestState][1]>LeftCount[index_DestState][0])
					{
						iArrowTop2=iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight);
						if(iTmpR!=1)
						{
							dTmp2=(Math.Pow(2,iTmpR-1)-1)/(Math.Pow(2,iTmpR))*alpha;
							iArrowTop2=iArrowTop2-(int)(iBarHeight/2.0*(dTmp2));
						}
						LeftCount2[index_DestState][1]-=1;
					}
					else if(LeftCount[index_DestState][1]<LeftCount[index_DestState][0])
					{
						iArrowTop2=iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight);
						dTmp2=(Math.Pow(2,iTmpR)-1)/(Math.Pow(2,iTmpR+1))*alpha;
						iArrowTop2=iArrowTop2-(int)(iBarHeight/2.0*(dTmp2));

						LeftCount2[index_DestState][1]-=1;
					}
					else if(LeftCount[index_DestState][1]==LeftCount[index_DestState][0])
					{
						iArrowTop2=iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight);
						dTmp2=(Math.Pow(2,iTmpR)-1)/(Math.Pow(2,iTmpR+1))*alpha;
						if(LeftCount2[index_DestState][1]==1)dTmp2=dTmp2*betha;
						iArrowTop2=iArrowTop2-(int)(iBarHeight/2.0*(dTmp2));

						LeftCount2[index_DestState][1]-=1;
					}
					// A wider span than any so far adds 20 px per extra row, and an equal span
					// adds 15 px. With a 40 px bar, iArcL starts at 20: a first span of 3 makes it
					// 60, another span of 3 makes it 75, and a later span of 2 leaves it at 75.
					if(index_DestState-index_OrigState>iTmpLeft)
					{
						iArcL+=20*(index_DestState-index_OrigState-iTmpLeft);
						iTmpLeft=index_DestState-index_OrigState;
					}
					else if(index_DestState-index_OrigState==iTmpLeft)
					{
						iArcL+=15;
					}
					if(LineType==EnumLineType.Arc)
					{
						// The ellipse height is the distance between the two end points, so the
						// arc meets the bar's left side exactly at both ends.
						g.DrawArc(LinePen,iLeftIndent-iArcL,iArrowTop1,2*iArcL,iArrowTop2-iArrowTop1,90,180);
					}
					else
					{
						g.DrawLine(LinePen,new Point(iLeftIndent,iArrowTop1),new Point(iLeftIndent-iArcL,iArrowTop1));
						g.DrawLine(LinePen,new Point(iLeftIndent-iArcL,iArrowTop1),new Point(iLeftIndent-iArcL,iArrowTop2));						
						g.DrawLine(LinePen,new Point(iLeftIndent-iArcL,iArrowTop2),new Point(iLeftIndent,iArrowTop2));
					}
					RenderArrow(iLeftIndent,iArrowTop2,EnumDirection.Right,LineColor,ArrowType,g);
				}
				//向下跨越一个或多个节点
				else if(index_DestState-index_OrigState<0)
				{
					// For backward loops the rules are reversed, with columns 2 and 3 in place of
					// 0 and 1. The origin end moves above centre and the destination end below.
					int iTmpL=LeftCount2[index_OrigState][2];
					int iTmpR=LeftCount2[index_DestState][3];
					int iArrowTop1=0;
					int iArrowTop2=0;
					double dTmp1=(Math.Pow(2,iTmpL)-1)/(Math.Pow(2,iTmpL+1))*alpha;
					double dTmp2=(Math.Pow(2,iTmpR)-1)/(Math.Pow(2,iTmpR+1))*alpha;
					

					if(LeftCount[index_OrigState][2]>LeftCount[index_OrigState][3])
					{
						iArrowTop1=iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight);
						if(iTmpL!=1)
						{
							dTmp1=(Math.Pow(2,iTmpL-1)-1)/(Math.Pow(2,iTmpL))*alpha;							
							iArrowTop1=iArrowTop1-(int)(iBarHeight/2.0*(dTmp1));
						}
						LeftCount2[index_OrigState][2]-=1;
					}
					else if(LeftCount[index_OrigState][2]<LeftCount[index_OrigState][3])
					{
						iArrowTop1=iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight);
						dTmp1=(Math.Pow(2,iTmpL)-1)/(Math.Pow(2,iTmpL+1))*alpha;						
						iArrowTop1=iArrowTop1-(int)(iBarHeight/2.0*(dTmp1));
						LeftCount2[index_OrigState][2]-=1;
					}
					else if(LeftCount[index_OrigState][2]==LeftCount[index_OrigState][3])
					{
						iArrowTop1=iArrowTop+(index_OrigState-1)*(iArrowIncrease+iBarHeight);
						dTmp1=(Math.Pow(2,iTmpL)-1)/(Math.Pow(2,iTmpL+1))*alpha;
						if(LeftCount2[index_OrigState][2]==1)dTmp1=dTmp1*betha;
						iArrowTop1=iArrowTop1-(int)(iBarHeight/2.0*(dTmp1));
						LeftCount2[index_OrigState][2]-=1;
					}
					if(LeftCount[index_DestState][3]>LeftCount[index_DestState][2])
					{
						iArrowTop2=iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight);
						if(iTmpR!=1)
						{
							dTmp2=(Math.Pow(2,iTmpR-1)-1)/(Math.Pow(2,iTmpR))*alpha;							
							iArrowTop2=iArrowTop2+(int)(iBarHeight/2.0*(dTmp2));
						}
						LeftCount2[index_DestState][3]-=1;
					}
					else if(LeftCount[index_DestState][3]<LeftCount[index_DestState][2])
					{
						iArrowTop2=iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight);
						dTmp2=(Math.Pow(2,iTmpR)-1)/(Math.Pow(2,iTmpR+1))*alpha;						
						iArrowTop2=iArrowTop2+(int)(iBarHeight/2.0*(dTmp2));

						LeftCount2[index_DestState][3]-=1;
					}
					else if(LeftCount[index_DestState][3]==LeftCount[index_DestState][2])
					{
						iArrowTop2=iArrowTop+(index_DestState-1)*(iArrowIncrease+iBarHeight);
						dTmp2=(Math.Pow(2,iTmpR)-1)/(Math.Pow(2,iTmpR+1))*alpha;
						if(LeftCount2[index_DestState][3]==1)dTmp2=dTmp2*betha;
						iArrowTop2=iArrowTop2+(int)(iBarHeight/2.0*(dTmp2));
						LeftCount2[index_DestState][3]-=1;
					}
					// The right-side width grows by the same span rule, tracked in iTmpRight.
					if(index_OrigState-index_DestState>iTmpRight)
					{
						iArcR+=20*(index_OrigState-index_DestState-iTmpRight);
						iTmpRight=index_OrigState-index_DestState;
					}
					else if(index_OrigState-index_DestState==iTmpRight)
					{
						iArcR+=15;
					}
					if(LineType==EnumLineType.Arc)
					{					
						// The origin lies lower on the image, so the height is iArrowTop1 -
						// iArrowTop2. The ellipse's top-left corner is at the destination end.
						g.DrawArc(LinePen,iLeftIndent+iBarWidth-iArcR,iArrowTop2,2*iArcR,iArrowTop1-iArrowTop2,270,180);															
					}
					else
					{
						g.DrawLine(LinePen,new Point(iBarWidth+iLeftIndent,iArrowTop1),new Point(iLeftIndent+iBarWidth+iArcR,iArrowTop1));						
						g.DrawLine(LinePen,new Point(iBarWidth+iLeftIndent+iArcR,iArrowTop1),new Point(iBarWidth+iLeftIndent+iArcR,iArrowTop2));
						g.DrawLine(LinePen,new Point(iBarWidth+iLeftIndent+iArcR,iArrowTop2),new Point(iBarWidth+iLeftIndent,iArrowTop2));
					}
					RenderArrow(iLeftIndent+iBarWidth,iArrowTop2,EnumDirection.Left,LineColor,ArrowType,g);
				}
			}

			//释放资源
			MyBrushBarBack.Dispose();
			StatePen.Dispose();
			LinePen.Dispose();
			MyBrushFont.Dispose();
			MyFont.Dispose();
			ApperCheck=null;

			return true;

		}
		/***********************************************************************************************
		** 方法名称:GetColorFromString	
		** 功能描述:从字符串得到颜色对象 			
		** 输 入:  string strColor:传入的颜色字符串	
		** 输 出:	Color :输入字符串容纳的颜色对象	
		** 全局变量:NULL		
		** 调用模块:NULL	
		** 开发日期: 2004/04/19				
		***********************************************************************************************/
		public Color GetColorFromString(string strColor)
		{
			// Accepts "#RRGGBB" or "RRGGBB"; any other length returns a default Color. A null
			// string throws on the Length check.
			int R,G,B;
			Color ret=new Color();
			if(strColor.Length==7&&strColor.IndexOf("#")==0)//传入的参数为字符串"#XXXXXX"
			{
				try
				{
					// Parses the six hex digits as one number and splits it into bytes. "#102030"
					// gives L = 0x102030, so R = 16, G = 32 and B = 48.
					long L=long.Parse(strColor.Substring(1,6),System.Globalization.NumberStyles.HexNumber);
					R=(int)(L/256/256);
					G=(int)(L/256%256);
					B=(int)(L%256);
					ret=Color.FromArgb(R,G,B);
				}
				catch(Exception e)
				{
					string msg=e.Message;
					ret=Color.Empty;
				}
			}
			else if(strColor.Length==6)//传入的参数为字符串"XXXXXX"
			{
				try
				{
					long L=long.Parse(strColor.Substring(0,6),System.Globalization.NumberStyles.HexNumber);
					R=(int)(L/256/256);
					G=(int)(L/256%256);
					B=(int)(L%256);
					ret=Color.FromArgb(R,G,B);
				}
				catch(Exception e)
				{
					string msg=e.Message;
					ret=Color.Empty;
				}
			}
			return ret;
		}
		/***********************************************************************************************
		** 方法名称:RenderArrow	
		** 功能描述:在线条末端绘制箭头	
		** 输 入:
				int iX 箭头的起始坐标 X
				int iY 箭头的起始坐标 Y   
				EnumDirection enumDirct 箭头的为向方向
				Color ArrowColor 箭头的颜色
				EnumArrowType enumArrowType 箭头的类型 空心/实心
				Graphics g 引用 Graphics 类对象
				
		** 输 出:	
				无返回值 
		** 全局变量:NULL		
		** 调用模块:NULL	
		** 开发日期: 2004/04/19				
		***********************************************************************************************/
		private void RenderArrow(int iX,int iY,EnumDirection enumDirct,Color ArrowColor,EnumArrowType enumArrowType,Graphics g)
		{
			// The pen width is always 2, no matter what line width the chart uses.
			Pen pen=new Pen(ArrowColor,2);
			SolidBrush MyBrush=new SolidBrush(ArrowColor);
			Point[] points=new Point[3];
			// The cast binds to Math.Sqrt(5) alone, so this is 2 / 2 = 1. The head is iArrowSize
			// deep and iArrowSize/2 wide on each side of the tip.
			int a=(int)Math.Sqrt(5)/2;
			switch(enumDirct)
			{
				case EnumDirection.Up://向上
					// The tip sits at (iX, iY) and both base corners lie behind it, opposite the
					// pointing direction. Line heads draw only the two sides, and other heads are
					// outlined and filled.
					points[0]=new Point(iX,iY);
					points[1]=new Point(iX-iArrowSize/2,iY+iArrowSize*a);
					points[2]=new Point(iX+iArrowSize/2,iY+iArrowSize*a);
					if(enumArrowType==EnumArrowType.Line)
					{
						g.DrawLine(pen,points[0],points[1]);
						g.DrawLine(pen,points[0],points[2]);
					}
					else
					{
						g.DrawPolygon(pen,points);
						g.FillPolygon(MyBrush,points);
					}
					break;
				case EnumDirection.Down://向下
					points[0]=new Point(iX,iY);
					points[1]=new Point(iX-iArrowSize/2,iY-iArrowSize*a);
					points[2]=new Point(iX+iArrowSize/2,iY-iArrowSize*a);
					if(enumArrowType==EnumArrowType.Line)
					{
						g.DrawLine(pen,points[0],points[1]);
						g.DrawLine(pen,points[0],points[2]);
					}
					else
					{
						g.DrawPolygon(pen,points);
						g.FillPolygon(MyBrush,points);
					}					
					break;
				case EnumDirection.Left://向左
					points[0]=new Point(iX,iY);
					points[1]=new Point(iX+iArrowSize*a,iY-iArrowSize/2);
					points[2]=new Point(iX+iArrowSize*a,iY+iArrowSize/2);
					if(enumArrowType==EnumArrowType.Line)
					{
						g.DrawLine(pen,points[0],points[1]);
						g.DrawLine(pen,points[0],points[2]);
					}
					else
					{
						g.DrawPolygon(pen,points);
						g.FillPolygon(MyBrush,points);
					}
					break;
				case EnumDirection.Right://向右
					points[0]=new Point(iX,iY);
					points[1]=new Point(iX-iArrowSize*a,iY-iArrowSize/2);
					points[2]=new Point(iX-iArrowSize*a,iY+iArrowSize/2);
					if(enumArrowType==EnumArrowType.Line)
					{
						g.DrawLine(pen,points[0],points[1]);
						g.DrawLine(pen,points[0],points[2]);
					}
					else
					{
						g.DrawPolygon(pen,points);
						g.FillPolygon(MyBrush,points);
					}
					break;
			}	
			pen.Dispose();
			MyBrush.Dispose();
		}

		/// <summary>
		/// Builds a 0-based table with one row of four counts per sequence ID, using the same
		/// column meanings as RenderGraphics1. Adjacent links are counted as well. Sequence IDs
		/// must lie between 1 and iStateCount, or the row index falls outside the array.
		/// </summary>
		public int[][] GetLeftInArrowCount(int iStateCount)
		{
			Optimize StateGraph=new Optimize();
			StateGraph.OptimizeStateList();

			int iTransCount=StateGraph.m_aryTransitions.Count;
			int[][] LeftCount=new int[iStateCount][];
			for(int i=0;i<iStateCount;i++)
			{
				LeftCount[i]=new int[4];
			}
			for(int j=0;j<iTransCount;j++)
			{
				int k=StateGraph.GetSequenceIdByStateId(((Transition)StateGraph.m_aryTransitions[j]).GetOrigStateID());
				int l=StateGraph.GetSequenceIdByStateId(((Transition)StateGraph.m_aryTransitions[j]).GetDestStateID());
				// A transition whose two ends have the same sequence ID adds to no column.
				if(k>l)
				{
					LeftCount[k-1][2]++;
					LeftCount[l-1][3]++;	 
				}
				if(k<l)
				{
					LeftCount[k-1][0]++;	
					LeftCount[l-1][1]++;	 
				}
			}
			return LeftCount;
		}
		/// <summary>
		/// Exchanges two integers in place through their references.
		/// </summary>
		public void Swap(ref int iA,ref int iB)
		{
			int iTemp=iA;
			iA=iB;
			iB=iTemp;
		}
	}
}
