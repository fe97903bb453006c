/*
 * Converts the GraphQL input classes for creating and updating Launchpad components into the model
 * types used further in. ToOpenInLaunchpadInput and ToUpdateComponentInput are the entry points;
 * they call the hotspot and layout converters, and the layout converter calls the size and
 * position converters. Every nested input is reached through ?., so an omitted object stays null
 * rather than becoming an empty default.
 */
namespace Talrotro.Terminal.TCGraphQLService;

internal static class LaunchpadComponentInputExtensions
{
    /// <summary>
    /// Copies both strings unchanged; a null Value or Group stays null.
    /// </summary>
    public static ComponentHotspot ToComponentHotspot(this ComponentHotspotInput input)
    {
        return new ComponentHotspot
        {
            Value = input.Value,
            Group = input.Group
        };
    }

    /// <summary>
    /// Copies width and height one to one, e.g. 800 by 600 gives Size 800 by 600.
    /// </summary>
    public static Size ToSize(this SizeInput input)
    {
        return new Size
        {
            Width = input.Width,
            Height = input.Height
        };
    }

    /// <summary>
    /// Renames X and Y to Xpos and Ypos; X 100, Y 50 gives Xpos 100, Ypos 50.
    /// </summary>
    public static ScreenPosition ToScreenPosition(this ScreenPositionInput input)
    {
        return new ScreenPosition
        {
            Xpos = input.X,
            Ypos = input.Y
        };
    }

    /// <summary>
    /// SourcePoint becomes SelfPoint and TargetPoint becomes OtherPoint; RelativeTo, the other
    /// component's ID, is copied unchanged.
    /// </summary>
    public static RelativePosition ToRelativePosition(this RelativePositionInput input)
    {
        return new RelativePosition
        {
            RelativeTo = input.RelativeTo,
            SelfPoint = input.SourcePoint,
            OtherPoint = input.TargetPoint
        };
    }

    public static ComponentLayout ToComponentLayout(this ComponentLayoutInput input)
    {
        return new ComponentLayout
        {
            Size = input.Size?.ToSize(),
            MinSize = input.MinSize?.ToSize(),
            MaxSize = input.MaxSize?.ToSize(),
            Position = input.Position?.ToScreenPosition(),
            RelativePosition = input.RelativePosition?.ToRelativePosition(),
            Resizable = input.Resizable
        };
    }

    /// <summary>
    /// ForceForeground maps to ForcePresent and Persistent to Persistable; unset nullable flags
    /// pass through as null.
    /// </summary>
    public static OpenInLaunchpadInput ToOpenInLaunchpadInput(this CreateLaunchpadComponentInput input)
    {
        return new OpenInLaunchpadInput
        {
            Url = input.Url,
            Name = input.Name,
            Tag = input.Tag,
            Title = input.Title,
            AppData = input.AppData,
            Hotspot1 = input.Hotspot1?.ToComponentHotspot(),
            Hotspot2 = input.Hotspot2?.ToComponentHotspot(),
            Layout = input.Layout?.ToComponentLayout(),
            ForcePresent = input.ForceForeground,
            Persistable = input.Persistent,
            CreateIfNotExists = input.CreateIfNotExists
        };
    }

    /// <summary>
    /// Only tag, title, app data and the two hotspots are copied; ComponentId is not part of the
    /// result.
    /// </summary>
    public static UpdateComponentInput ToUpdateComponentInput(this UpdateLaunchpadComponentInput input)
    {
        return new UpdateComponentInput
        {
            Tag = input.Tag,
            Title = input.Title,
            AppData = input.AppData,
            Hotspot1 = input.Hotspot1?.ToComponentHotspot(),
            Hotspot2 = input.Hotspot2?.ToComponentHotspot()
        };
    }
}
