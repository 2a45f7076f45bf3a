/*
 * Copies the values a drag-and-drop event reports into a plain object with settable properties:
 * the data, the allowed effects, the key state and the cursor position. It can be filled field by
 * field or taken from a DragEventArgs.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Zaltenor.Toys
{
    public class DropData
    {
        DataObject _data;
        DragDropEffects _allowedEffect;
        int _keyState;
        /// <summary>
        /// Stays Point.Empty, which is (0,0), when the parameterless constructor is used.
        /// </summary>
        Point _point = Point.Empty;

        public DropData() { }
        public DropData(
            DataObject data,
            DragDropEffects allowedEffect,
            int keyState,
            Point point)
        {
            _data = data;
            _allowedEffect = allowedEffect;
            _keyState = keyState;
            _point = point;
        }
        public DropData(DragEventArgs args)
        {
            // The as cast leaves Data null when the event's data is some other IDataObject rather
            // than a DataObject.
            _data = args.Data as DataObject;
            _allowedEffect = args.AllowedEffect;
            _keyState = args.KeyState;
            _point = new Point(args.X, args.Y);
        }
        public DataObject Data
        {
            get { return _data; }
            set { _data = value; }
        }
        public DragDropEffects AllowedEffect
        {
            get { return _allowedEffect; }
            set { _allowedEffect = value; }
        }
        public int KeyState
        {
            get { return _keyState; }
            set { _keyState = value; }
        }
        public Point Point
        {
            get { return _point; }
            set { _point = value; }
        }
    }
}
