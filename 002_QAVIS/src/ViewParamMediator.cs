/*
 * Keeps at most one parameter form open per view form and builds the ParamForm subtype that
 * matches the view's exact type from a positional argument array. It remembers where each kind of
 * parameter form was last closed and reopens the next one there. When a parameter form applies its
 * changes or closes with OK, the mediator raises its own ApplyChanges event with the view and the
 * parameter form. On close it drops the pair and disposes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace QAVIS
{
    public class ViewParamMediator
    {
        /// <summary>
        /// Maps each view to its open parameter form; an entry exists only while that form is open.
        /// </summary>
        private Dictionary<Form, ParamForm> viewParamList;
        /// <summary>
        /// Last closing location per parameter form type, so all forms of one type share a
        /// position.
        /// </summary>
        private Dictionary<Type, Point> locationList;
        public delegate void ApplyChangesEventHandler(object sender, Object receiver, Object param);
        public event ApplyChangesEventHandler ApplyChanges;

        public ViewParamMediator()
        {
            viewParamList = new Dictionary<Form, ParamForm>();
            locationList = new Dictionary<Type, Point>();
        }

        public ParamForm Open(Form view, params object[] p)
        {
            // A second Open for the same view only activates the existing form and ignores p.
            if (viewParamList.ContainsKey(view))
            {             
                viewParamList[view].Activate();
                return viewParamList[view];
            }
            ParamForm param;

            // Types are matched exactly, so subclasses of these views fall through to the last
            // branch. The order and types in p must match the casts in the chosen branch; for
            // example, SpectrumView needs a Spectrum2d and two bools.
            if (view.GetType() == typeof(CorrelationView))
            {
                param = new CorrelationParam((Correlation)p[0], (Filter[])p[1], (double)p[2],
                    (bool)p[3], (bool)p[4], (string)p[5], (double)p[6]);
            }
            else if (view.GetType() == typeof(MainForm))
            {
                param = new MainOptions((int)p[0]);
            }
            else if (view.GetType() == typeof(IfcView))
            {
                param = new IfcParamForm((IfcParamX)p[0], (bool)p[1]);
            }
            else if (view.GetType() == typeof(IscView))
            {
                param = new IscParamForm((IscParamX)p[0], (bool)p[1]);
            }
            else if (view.GetType() == typeof(PointView))
            {
                param = new PointViewOptions((Spectrum0d)p[0], (bool)p[1], (bool)p[2],
                    (SourcePlotter)p[3], (int)p[4]);
            }
            else if (view.GetType() == typeof(SectionView))
            {
                param = new SectionViewOptions((int)p[0], (bool)p[1], (bool)p[2], (SourcePlotter)p[3],
                    (int)p[4], (int)p[5], (int)p[6], (float)p[7]);
            }
            else if (view.GetType() == typeof(SpectrumView))
            {
                param = new SpectrumViewOptions((Spectrum2d)p[0], (bool)p[1], (bool)p[2]);
            }
            else if (view.GetType() == typeof(ScaleogramView))
            {
                param = new ScaleogramViewOptions((Scaleogram)p[0], (bool)p[1], (bool)p[2]);
            }
            else
            {
                // An unlisted view type leaves param null and the GetType call below then throws
                // NullReferenceException, so each view type passed to Open needs its own branch
                // above.
                param = null;
            }
            if (locationList.ContainsKey(param.GetType()))
            {
                param.StartPosition = FormStartPosition.Manual;
                param.Location = locationList[param.GetType()];
            }
            param.Show();
            param.FormClosed += new FormClosedEventHandler(param_FormClosed);
            param.ApplyChanges += new EventHandler(param_ApplyChanges);
            viewParamList.Add(view, param);
            return param;
        }

        void param_ApplyChanges(object sender, EventArgs e)
        {
            // The sender may be a control inside the parameter form, so its containing form is
            // looked up and matched against the open forms.
            Form f = ((Control)sender).FindForm();
            foreach (KeyValuePair<Form,ParamForm> a in viewParamList)
            {
                if (a.Value.Equals(f))
                {
                    ApplyChanges(this, a.Key, a.Value);
                    break;
                }
            }
        }

        void param_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The location is saved before the pair is removed, so the next form of the same type
            // opens where this one closed.
            if (locationList.ContainsKey(sender.GetType()))
            {
                locationList[sender.GetType()] = ((Form)sender).Location;
            }
            else
            {
                locationList.Add(sender.GetType(), ((Form)sender).Location);
            }
            foreach (KeyValuePair<Form,ParamForm> a in viewParamList)
            {
                if (a.Value.Equals(sender))
                {
                    // Only an OK result raises ApplyChanges; any other result discards the
                    // changes.
                    if (((Form)sender).DialogResult == DialogResult.OK)
                    {
                        ApplyChanges(this, a.Key,a.Value);
                    }
                    // The loop breaks right after removing the entry, so the dictionary is not
                    // enumerated after being changed.
                    viewParamList.Remove(a.Key);
                    a.Value.Dispose();
                    break;
                }
            }
        }

        public void Close(Form view)
        {
            if (viewParamList.ContainsKey(view))
            {
                ParamForm param = viewParamList[view];
                // Close raises FormClosed, so param_FormClosed stores the location and may already
                // remove and dispose the pair; the Dispose and Remove calls here then have nothing
                // further to do.
                param.Close();
                param.Dispose();
                viewParamList.Remove(view);
            }           
        }
    }
}
