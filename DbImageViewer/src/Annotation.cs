/*
 * Holds the settings of one image annotation and keeps a named collection of them. An Annotation
 * is a plain bag of properties: position, size, colours, border, text, font and status flags.
 * Annotations is a list that gives unnamed items a free numeric name on Add, finds items by name
 * without regard to case, and tracks which item is selected or highlighted. Deleted items stay in
 * the list with a flag set, and the selection search skips them.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace DbImageViewer
{
  public class Annotation
  {
    //name, tag
    private string m_name="";      
    private string m_tag="";

    //type, backalpha, backcolor, bordercolor, forecolor, 
    //bordervisible, borderthick, transparency
    //left, top, width, height,
    //visible, enabled
    private int m_type=1;
    private int m_backalpha=100;
    private Color m_backcolor=System.Drawing.Color.Lime;
    private Color m_bordercolor=System.Drawing.Color.Black;
    private Color m_forecolor=System.Drawing.Color.Black;
    private bool m_bordervisible=false;
    private int m_borderthickness=1;
    private int m_transparency=100;     
         
    private int m_left=0;
    private int m_top=0;
    private int m_width=100;
    private int m_height=100;
    
    private bool m_visible=true;
    private bool m_enabled=true;    
    
    //for selecting / deselecting
    private bool m_selected=false;
    
    //for deleting
    private bool m_deleted=false;

    //text
    private string m_text="";
    //date
    private string m_date="";
    //time
    private string m_time="";
    //userdata
    private string m_userdata="";
    
    //font
    private string m_fontname="";
    private int m_fontsize=20;
    
    /// <summary>
    /// The collection helpers clear and search only IsHighlighted; Highlight is only stored and
    /// copied here.
    /// </summary>
    private bool m_highlight=false;
    private bool m_ishighlighted=false;
    
    public int BackAlpha
    {
      get {return m_backalpha;}
      set {m_backalpha=value;}
    }
    public int BorderThickness
    {
      get {return m_borderthickness;}
      set {m_borderthickness=value;}
    }
    
    public bool IsHighlighted
    { 
      get { return m_ishighlighted; }
      set { m_ishighlighted=value; }
    }
    public bool Highlight
    {
      get { return m_highlight; }
      set { m_highlight=value; }
    }
    public string FontName
    {
      get { return m_fontname; }
      set { m_fontname=value; }
    }
    public int FontSize
    {
      get { return m_fontsize; }
      set { m_fontsize=value; }
    }
    public string Date
    {
      get {return m_date;}
      set {m_date=value;}
    }
    public string Time
    {
      get {return m_time;}
      set {m_time=value;}
    }
    public string UserData
    {
      get {return m_userdata;}
      set {m_userdata=value;}
    }
    /// <summary>
    /// Read-only, so MarkForDelete is the only way to set it, and nothing here clears it again.
    /// </summary>
    public bool Deleted
    {
      get {return m_deleted;}
    }

    public String Text
    {
      get {return m_text;}
      set {m_text=value;}
    }    
    
    public bool Selected
    {
      get {return m_selected;}
      set {m_selected=value;}
    }
    
    public string Name
    {
      get {return m_name;}
      set {m_name=value;}
    }
    
    public string Tag
    {
      get {return m_tag;}
      set {m_tag=value;}
    }      

    public int Type
    {
      get {return m_type;}
      set {m_type=value;}
    }
            
    public Color BackColor
    {
      get {return m_backcolor;}
      set {m_backcolor=value;}
    } 
    
    public bool BorderVisible
    {
      get {return m_bordervisible;}
      set {m_bordervisible=value;}
    }
    
    public Color ForeColor
    {
      get {return m_forecolor;}
      set {m_forecolor=value;}
    }
            
    public Color BorderColor
    {
      get {return m_bordercolor;}
      set {m_bordercolor=value;}
    }  
    
    public int Transparency
    {
      get {return m_transparency;}
      set {m_transparency=value;}
    }    
            
    public int Left
    {
      get {return m_left;}
      set {m_left=value;}
    }   
    
    public int Top
    {
      get {return m_top;}
      set {m_top=value;}
    }  
    
    public int Width
    {
      get {return m_width;}
      set {m_width=value;}
    }  
    
    public int Height
    {
      get {return m_height;}
      set {m_height=value;}
    }  
                              
    public bool Visible
    {
      get {return m_visible;}
      set {m_visible=value;}
    }    
              
    public bool Enabled
    {
      get {return m_enabled;}
      set {m_enabled=value;}
    }      
    
    /// <summary>
    /// Copies every field into a fresh instance except the deleted flag, which starts false, so a
    /// copy of a deleted annotation is live. Colors are structs, so the copy shares no state with
    /// the source.
    /// </summary>
    public Annotation Copy()
    {
      Annotation dnew=new Annotation();
      dnew.Name=m_name;
      dnew.Tag=m_tag;
      dnew.Type=m_type;
      dnew.BackAlpha=m_backalpha;
      dnew.BackColor=m_backcolor;
      dnew.BorderColor=m_bordercolor;
      dnew.ForeColor=m_forecolor;
      dnew.BorderVisible=m_bordervisible;
      dnew.BorderThickness=m_borderthickness;
      dnew.Transparency=m_transparency;
      dnew.Left=m_left;
      dnew.Top=m_top;
      dnew.Width=m_width;
      dnew.Height=m_height;
      dnew.Visible=m_visible;
      dnew.Enabled=m_enabled;
      dnew.Selected=m_selected;
      dnew.Text=m_text;
      dnew.Date=m_date;
      dnew.Time=m_time;
      dnew.UserData=m_userdata;      
      dnew.FontName=m_fontname;  
      dnew.FontSize=m_fontsize;
      dnew.IsHighlighted=m_ishighlighted;
      dnew.Highlight=m_highlight;
      return dnew;
    }
    
    /// <summary>
    /// Flags the annotation but leaves it in its list; callers must filter on Deleted, as
    /// SelectNext does.
    /// </summary>
    public void MarkForDelete()
    {
      m_deleted=true;
    }
  }

  public class Annotations : List<Annotation>
  {
    /// <summary>
    /// The counter is never reset here: it gains one for each item passed before the match, so
    /// callers must set idx to 0 first to get the list index. With no match it grows by Count. name
    /// must not be null.
    /// </summary>
    public Annotation FindAnnotation(string name, ref int idx)
    {
      foreach (Annotation dannot in this)
      {
        if (name.ToUpper()==dannot.Name.ToUpper())
        {
          return dannot;
        }
        
        idx=idx+1;
      }
      
      return null;
    }
    
    /// <summary>
    /// Returns null for a null or empty name, otherwise the first match in list order.
    /// </summary>
    public Annotation FindAnnotation(string name)
    {
      if (name==null) return null;
      if (name=="") return null;
      
      List<Annotation> dannotrows=this.FindAll(delegate(Annotation dannottest){
        return dannottest.Name.ToUpper()==name.ToUpper();
        });
      if (dannotrows.Count==0) return null;
      
      return dannotrows[0];
    }
    
    /// <summary>
    /// Hides List.Add with new, so automatic naming happens only when the call is made through an
    /// Annotations reference, not through a List&lt;Annotation&gt; one.
    /// </summary>
    public new void Add(Annotation item)
    {
      if (item.Name=="")
      {
        item.Name=NextName();
      }

      base.Add(item);
    }

    /// <summary>
    /// Tries "1", "2", "3" and so on, and returns the first name no item uses. With names "1" and
    /// "3" present, it returns "2".
    /// </summary>
    private string NextName()
    {
      string dname="";

      int dcnt=1;
      while (true)
      {
        dname=dcnt.ToString();
        
        if (FindAnnotation(dname)==null) break;
        dcnt=dcnt+1;
      }
      
      return dname;
    }
    
    public void DeselectAnnotations()
    {
      foreach (Annotation dannot in this)
      {
        dannot.Selected=false;
      }
    }
    
    public void UnHighlightAnnotations()
    {
      foreach (Annotation dannot in this)
      {
        dannot.IsHighlighted=false;
      }
    }
    
    /// <summary>
    /// Clears every selection, then selects the highest-index item that is not deleted, is visible
    /// and is enabled. If none qualifies, nothing ends up selected.
    /// </summary>
    public void SelectNext()
    {
      if (this.Count==0) return;
      
      DeselectAnnotations();
      
      for (int i=this.Count-1;i>=0;i--)
      {
        Annotation dannot=this[i];
        
        if (dannot.Deleted!=true && 
          dannot.Visible && 
          dannot.Enabled)
        {
          dannot.Selected=true;
          return;
        }
      }      
    }
    
    /// <summary>
    /// Scans from the end, so the last selected item wins and idx holds its index. If nothing is
    /// selected, idx ends at -1. If the list is empty, idx is left as passed. Example: with Count 3
    /// and only item 1 selected, idx goes 2, then 1, and the method returns with idx 1.
    /// </summary>
    public Annotation GetSelected(ref int idx)
    {
      if (this.Count==0) return null;
      
      idx=this.Count-1;
      
      while (idx>=0)
      {
        Annotation dannot=this[idx];
        
        if (dannot.Selected==true)
        {
          return dannot;
        }
        
        idx=idx-1;
      }
      
      return null; 
    }
    
    /// <summary>
    /// Works like GetSelected, but tests IsHighlighted.
    /// </summary>
    public Annotation GetHighlighted(ref int idx)
    {
      if (this.Count==0) return null;
      
      idx=this.Count-1;
      
      while (idx>=0)
      {
        Annotation dannot=this[idx];
        
        if (dannot.IsHighlighted==true)
        {
          return dannot;
        }
        
        idx=idx-1;
      }
      
      return null; 
    }
 }
}
