/*
 * Declares the callback signatures for annotation events and for a drawn zoom region. The
 * annotation callbacks pass the annotation with its list index, and the selection callback also
 * passes the mouse event arguments.
 */
using System;
using System.Windows.Forms;

namespace DbImageViewer
{
  public delegate void AnnotationDoubleClicked(object sender, EventArgs e, 
    Annotation annot, int annotidx);
  public delegate void AnnotationSelected(
    object sender, MouseEventArgs e, Annotation annot, int annotidx);
  public delegate void AnnotationEdited(Annotation annot,int annotidx);
  public delegate void AnnotationCreated(Annotation annot,int annotidx);
  public delegate void AnnotationDeleted(Annotation annot,int annotidx);
  
  public delegate void ZoomRegionDrawn();
}
