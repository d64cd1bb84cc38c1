using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Windows = System.Windows;
using Controls = System.Windows.Controls;
using Media = System.Windows.Media;
using System.Linq;
using System.Windows;

/// <summary>
/// Extension helpers for item controls, values, the visual tree and property notifications
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Delegate that returns the mouse position relative to an element
    /// </summary>
    /// <param name="element"></param>Element the position is relative to
    /// <returns></returns>
    public delegate Windows.Point GetPositionDelegate(IInputElement element);
    /// <summary>
    /// Method that goes though a particular item of item control to determine which list item was hit
    /// </summary>
    /// <param name="listbox"></param> List box object
    /// <param name="getposition"></param> getPosition Visual object
    /// <returns></returns>
    public static int GetIndexOfItemAtPoint(this Controls.ItemsControl listbox, GetPositionDelegate getPosition)
    {
        // Returns the hit index, or Items.Count when the list has items but none is under the
        // point, or -1 when the list is empty.
        int index = -1;
        bool notOverItem = false;
        for (var i = 0; i < listbox.Items.Count; ++i)
        {
            // Set again on each pass, so the flag ends true only when the loop finishes without a
            // hit.
            notOverItem = true;
            //get child item
            var item = (Controls.ListBoxItem)listbox.ItemContainerGenerator.ContainerFromIndex(i);
            //check if the item is clicked; an item scrolled out of a virtualizing list has no container
            if (item != null && item.IsMouseOverTarget(getPosition))
            {
                index = i;
                notOverItem = false;
                break;
            }
        }
        if (notOverItem)
        {
            index = listbox.Items.Count;
        }
        return index;
    }
    /// <summary>
    /// Checks if bitflags overlap
    /// </summary>
    /// <typeparam name="T"></typeparam> Template value
    /// <param name="bitFlag"></param>Bitflag value
    /// <param name="whichFlag"></param>Bitflag value
    /// <returns></returns>
    public static bool HasFlag<T>(this T bitFlag, T whichFlag) where T : struct, IConvertible
    {
        // ToUInt64 throws for negative signed values, so only non-negative flag values are
        // supported.
        var first = bitFlag.ToUInt64(null);
        var second = whichFlag.ToUInt64(null);

        // True when any bit is shared, not only when every bit of whichFlag is set.
        return (first & second) != 0;
    }
    /// <summary>
    /// Check if the number is almost like the other one, within a small relative epsilon
    /// </summary>
    /// <param name="value1"></param> first number
    /// <param name="value2"></param> second number
    /// <returns></returns>
    public static bool IsCloseTo(this double value1, double value2)
    {
        if (value1 == value2)
            return true;

        // The constant is double machine epsilon; adding 10 widens the tolerance near zero, e.g. 0
        // and 1e-15 give diff ≈ 2.2e-15, so they count as close.
        var diff = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.220446049250313E-16;
        var delta = value1 - value2;
        return -diff < delta && diff > delta;
    }
    /// <summary>
    /// Checks if the points lie within the system drag distance of each other
    /// </summary>
    /// <param name="point1"></param>First point value
    /// <param name="point2"></param>Second point value
    /// <returns></returns>
    public static bool IsCloseTo(this Windows.Point point1, Windows.Point point2)
    {
        // Both axes must be under the system drag thresholds, so the points count as close only
        // when no drag has begun.
        return (point1.Equals(point2) ||
                ((Math.Abs(point1.X - point2.X) < Windows.SystemParameters.MinimumHorizontalDragDistance) &&
                 (Math.Abs(point1.Y - point2.Y) < Windows.SystemParameters.MinimumVerticalDragDistance)));
    }
    /// <summary>
    /// Checks if the value is one of the values in the list
    /// </summary>
    /// <typeparam name="T"></typeparam>Template value
    /// <param name="value"></param>initial value
    /// <param name="checkList"></param>Value list
    /// <returns></returns>
    public static bool IsIn<T>(this T value, params T[] checkList)
    {
        // An empty or null list matches only when value equals the default of T.
        var isNullCheck = checkList == null || checkList.Length <= 0;

        if (isNullCheck && Equals(value, default(T)))
            return true;

        if (!isNullCheck)
            foreach (var item in checkList)
                if (item.Equals(value))
                    return true;

        return false;
    }
    // check if a string matches one in a supplied array/list/whatever
    /// <summary>
    /// Overload function for the string option
    /// </summary>
    /// <param name="value"></param>Initial string
    /// <param name="comparison"></param>String condition to check
    /// <param name="checkList"></param>Check list in a list
    /// <returns></returns>
    public static bool IsIn(this string value, StringComparison comparison, params string[] checkList)
    {
        var isNullCheck = checkList == null || checkList.Length <= 0;

        // For the string overload, an empty list matches only a null value.
        if (isNullCheck && value == null)
            return true;

        if (!isNullCheck)
            foreach (var item in checkList)
                if (item.Equals(value, comparison))
                    return true;

        return false;
    }
    /// <summary>
    /// Checks if mouse moved over a point target
    /// </summary>
    /// <param name="target"></param>point target
    /// <param name="getPosition"></param>Visual object
    /// <returns></returns>
    public static bool IsMouseOverTarget(this Media.Visual target, GetPositionDelegate getPosition)
    {
        // Descendant bounds are in the target's own coordinates, so the position must be taken
        // relative to the target as well.
        var bounds = Media.VisualTreeHelper.GetDescendantBounds(target);
        var mousePos = getPosition((IInputElement)target);
        return bounds.Contains(mousePos);
    }
    /// <summary>
    /// Checks if field is nullable
    /// </summary>
    /// <param name="theType"></param>system.type of the expression
    /// <returns></returns>
    public static bool IsNullable(this Type theType)
    {
        return (theType.IsGenericType &&
                theType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)));
    }
    /// <summary>
    /// Checks if value is between the two values
    /// </summary>
    /// <param name="value"></param>Initial value
    /// <param name="startValue"></param>Start value boundary
    /// <param name="endValue"></param>End value boundary
    /// <returns></returns>
    public static bool IsValueBetween(this int value, int startValue, int endValue)
    {
        // Both bounds are inclusive.
        return (value >= startValue && value <= endValue);
    }
    /// <summary>
    /// Notify a property change for the object class notify implemented in propertychanged
    /// </summary>
    /// <param name="handler"></param>Handler for the property changed event
    /// <param name="sender"></param>Object sender
    /// <param name="propertyName"></param>Initial property name
    public static void Notify(this PropertyChangedEventHandler handler, object sender,
                                    string propertyName)
    {
        if (handler != null)
            handler(sender, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Notify a property change for the object class notify implemented in propertychanged
    /// </summary>
    /// <typeparam name="T"></typeparam>Template type
    /// <param name="handler"></param>Handler for the property changed event
    /// <param name="field"></param>Field condition
    /// <param name="value"></param>new value
    /// <param name="sender"></param>Object sender
    /// <param name="propertyName"></param>Initial property name
    public static void Notify<T>(this PropertyChangedEventHandler handler, ref T field,
                         T value, object sender,
                         string propertyName)
    {
        // Only assigns and raises when the value actually changes, so repeated identical sets
        // raise no event.
        if (!Object.Equals(value, field))
        {
            field = value;
            Notify(handler, sender, propertyName);
        }
    }
    /// <summary>
    /// Method to verify if the property name is viable and is of type sender
    /// </summary>
    /// <param name="sender"></param>Sender to verify property name with
    /// <param name="propertyName"></param>Property name
    [Conditional("DEBUG")]
    private static void VerifyProperty(object sender, string propertyName)
    {
        // Compiled in only for DEBUG builds; calls to it vanish in release.
        if (sender != null)
        {
            var myType = sender.GetType();
            if (myType.GetProperty(propertyName) == null)
                throw new ArgumentException(
                    String.Format("{0} is not a public property of {1}",
                                  propertyName, myType.FullName));
        }
    }
    /// <summary>
    /// Time the action event and determine how long it took, using system timer
    /// </summary>
    /// <param name="action"></param>Action to time
    /// <returns></returns>
    public static TimeSpan TimeIt(this Action action)
    {
        // DateTime.Now has coarse resolution, so very short actions may report zero.
        var start = DateTime.Now;//Start time
        action();//Action
        var stop = DateTime.Now;//Stop time
       
        return stop - start;//Return the difference in stop and start
    }
    /// <summary>
    /// Try to find a specific child item property, element name must be the same
    /// </summary>
    /// <param name="element"></param>Dependency object
    /// <param name="name"></param>Element find name to set
    /// <returns></returns>
    public static Windows.FrameworkElement TryFindChild(this DependencyObject element, string name)
    {
        // The cast throws when the element is not a FrameworkElement.
        if (((Windows.FrameworkElement)element).Name == name)
        {
            return (Windows.FrameworkElement)element;
        }

        for (int i = 0; i < Media.VisualTreeHelper.GetChildrenCount(element); ++i)
        {
            // Depth-first search over all children; the first match in visual order wins.
            var child = TryFindChild(Media.VisualTreeHelper.GetChild(element, i), name);
            if (child != null)
            {
                return child;
            }
        }

        return null;
    }
    /// <summary>
    /// Searches the child elements and returns the first one of the given type
    /// </summary>
    /// <typeparam name="T"></typeparam>Template type found
    /// <param name="element"></param>Dependency object to be searched
    /// <returns></returns>
    public static T TryFindFirstChild<T>(this DependencyObject element)
                              where T : DependencyObject
    {
        if (element is T)
        {
            return (T)element;
        }

        var count = Media.VisualTreeHelper.GetChildrenCount(element);

        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                // Depth-first search over all children; the first match in visual order wins.
                var item = TryFindFirstChild<T>(Media.VisualTreeHelper.GetChild(element, i));
                if (item != null)
                {
                    return item;
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Try to find a selected condition parent
    /// </summary>
    /// <typeparam name="T"></typeparam>Template param
    /// <param name="element"></param> Element dependancy object
    /// <returns></returns>
    public static T TryFindParent<T>(this DependencyObject element)
                 where T : DependencyObject
    {
        try
        {
            var parent = Media.VisualTreeHelper.GetParent(element);
            if (parent == null)
                return null;

            var parentObject = parent as T;
            if (parentObject != null)
            {
                return parentObject;
            }

            return TryFindParent<T>(parent);
        }
        catch
        {
            // Any failure, such as a non-visual element, yields null instead of an exception.
            return null;
        }
    }
    /// <summary>
    /// Try to find a parent based on a number of conditions, overload function of the above
    /// </summary>
    /// <param name="element"></param>Element dependancy object
    /// <param name="name"></param>name to find the parent with
    /// <returns></returns>
    public static Windows.FrameworkElement TryFindParent(this DependencyObject element, string name)
    {
        // Checks the element itself before its parents; the cast throws if any visited node is not
        // a FrameworkElement.
        if (((Windows.FrameworkElement)element).Name == name)
        {
            return (Windows.FrameworkElement)element;
        }

        if (Media.VisualTreeHelper.GetParent(element) != null)
        {
            return TryFindParent(Media.VisualTreeHelper.GetParent(element), name);
        }

        return null;
    }
    /// <summary>
    /// Finds the first parent of the given type without casting the result
    /// </summary>
    /// <typeparam name="T"></typeparam>Template parametr
    /// <param name="element"></param>Element dependancy object
    /// <returns></returns>
    public static DependencyObject TryFindParentWithoutCast<T>(this DependencyObject element)
    {
        DependencyObject parent = Media.VisualTreeHelper.GetParent(element);

        if (parent == null) return null;

        if (parent is T)
        {
            return parent;
        }

        //go up until you are null or the object found
        return TryFindParentWithoutCast<T>(parent);
    }
}
