/*
 * Holds the EXIF values of a photo in one directory keyed by EXIF tag number, and turns the common
 * ones into readable text. ExifReader fills it through SetObject with entries from both the main
 * image IFD and the EXIF sub-IFD. The static tag-name table reaches the base class through
 * GetTagNameMap. GetDescription looks the stored value up with GetObject and formats exposure
 * time, f-number, focal length, orientation, resolution unit and flash by their value types. It
 * hands every other tag, and any value of an unexpected type, to FormatValue.
 */
using System;
using System.Collections;
using System.Globalization;
using Valbeto.CommunityServer.MetadataExtractor.Lang;

namespace Valbeto.CommunityServer.MetadataExtractor.Exif
{
    /// <summary>
    /// The EXIF values of a photo (main image IFD and EXIF sub-IFD), by their EXIF tag numbers.
    /// </summary>
    [Serializable]
    public class ExifDirectory : Directory
    {
        /// <summary>
        /// ExifReader stores every tag it finds in the main IFD and in the EXIF sub-IFD under its
        /// own number in this one directory, so the constants of both IFDs share one key space and
        /// a tag read from either IFD lands on the same constant.
        /// </summary>
        public const int TagImageDescription = 0x010E;
        public const int TagMake = 0x010F;
        public const int TagModel = 0x0110;
        public const int TagOrientation = 0x0112;
        public const int TagXResolution = 0x011A;
        public const int TagYResolution = 0x011B;
        public const int TagResolutionUnit = 0x0128;
        public const int TagSoftware = 0x0131;
        public const int TagDateTime = 0x0132;
        public const int TagArtist = 0x013B;
        public const int TagYCbCrPositioning = 0x0213;
        public const int TagCopyright = 0x8298;
        public const int TagExposureTime = 0x829A;
        public const int TagFNumber = 0x829D;
        public const int TagExposureProgram = 0x8822;
        public const int TagIsoEquivalent = 0x8827;
        public const int TagExifVersion = 0x9000;
        public const int TagDateTimeOriginal = 0x9003;
        public const int TagDateTimeDigitized = 0x9004;
        public const int TagShutterSpeed = 0x9201;
        public const int TagAperture = 0x9202;
        public const int TagExposureBias = 0x9204;
        public const int TagMaxAperture = 0x9205;
        public const int TagMeteringMode = 0x9207;
        public const int TagWhiteBalanceLightSource = 0x9208;
        public const int TagFlash = 0x9209;
        public const int TagFocalLength = 0x920A;
        public const int TagMakerNote = 0x927C;
        public const int TagUserComment = 0x9286;
        public const int TagColorSpace = 0xA001;
        public const int TagExifImageWidth = 0xA002;
        public const int TagExifImageHeight = 0xA003;
        public const int TagExposureMode = 0xA402;
        public const int TagWhiteBalance = 0xA403;
        public const int TagFocalLengthIn35mm = 0xA405;
        public const int TagSceneCaptureType = 0xA406;

        /// <summary>Names of the EXIF tags by number.</summary>
        public static readonly Hashtable tagNameMap = new Hashtable();

        /// <summary>
        /// Runs once before the type is first used, so the names are in place before any
        /// GetTagNameMap call.
        /// </summary>
        static ExifDirectory()
        {
            tagNameMap[TagImageDescription] = "Image Description";
            tagNameMap[TagMake] = "Make";
            tagNameMap[TagModel] = "Model";
            tagNameMap[TagOrientation] = "Orientation";
            tagNameMap[TagXResolution] = "X Resolution";
            tagNameMap[TagYResolution] = "Y Resolution";
            tagNameMap[TagResolutionUnit] = "Resolution Unit";
            tagNameMap[TagSoftware] = "Software";
            tagNameMap[TagDateTime] = "Date/Time";
            tagNameMap[TagArtist] = "Artist";
            tagNameMap[TagYCbCrPositioning] = "YCbCr Positioning";
            tagNameMap[TagCopyright] = "Copyright";
            tagNameMap[TagExposureTime] = "Exposure Time";
            tagNameMap[TagFNumber] = "F-Number";
            tagNameMap[TagExposureProgram] = "Exposure Program";
            tagNameMap[TagIsoEquivalent] = "ISO Speed Ratings";
            tagNameMap[TagExifVersion] = "Exif Version";
            tagNameMap[TagDateTimeOriginal] = "Date/Time Original";
            tagNameMap[TagDateTimeDigitized] = "Date/Time Digitized";
            tagNameMap[TagShutterSpeed] = "Shutter Speed Value";
            tagNameMap[TagAperture] = "Aperture Value";
            tagNameMap[TagExposureBias] = "Exposure Bias Value";
            tagNameMap[TagMaxAperture] = "Max Aperture Value";
            tagNameMap[TagMeteringMode] = "Metering Mode";
            tagNameMap[TagWhiteBalanceLightSource] = "Light Source";
            tagNameMap[TagFlash] = "Flash";
            tagNameMap[TagFocalLength] = "Focal Length";
            tagNameMap[TagMakerNote] = "Makernote";
            tagNameMap[TagUserComment] = "User Comment";
            tagNameMap[TagColorSpace] = "Color Space";
            tagNameMap[TagExifImageWidth] = "Exif Image Width";
            tagNameMap[TagExifImageHeight] = "Exif Image Height";
            tagNameMap[TagExposureMode] = "Exposure Mode";
            tagNameMap[TagWhiteBalance] = "White Balance";
            tagNameMap[TagFocalLengthIn35mm] = "Focal Length 35";
            tagNameMap[TagSceneCaptureType] = "Scene Capture Type";
        }

        public override string GetName() { return "Exif"; }

        protected override Hashtable GetTagNameMap() { return tagNameMap; }

        /// <summary>
        /// Indexed directly by the EXIF orientation value 1 to 8; the null at index 0 only keeps
        /// that alignment, and GetDescription never reads it.
        /// </summary>
        private static readonly string[] Orientations = { null, "Top, left side (Horizontal / normal)", "Top, right side (Mirror horizontal)", "Bottom, right side (Rotate 180)", "Bottom, left side (Mirror vertical)", "Left side, top (Mirror horizontal and rotate 270 CW)", "Right side, top (Rotate 90 CW)", "Right side, bottom (Mirror horizontal and rotate 90 CW)", "Left side, bottom (Rotate 270 CW)" };

        /// <summary>Units and words for the common photo values; other values as stored.</summary>
        public override string GetDescription(int tagType)
        {
            // A tag that was never set gives null rather than text.
            object value = GetObject(tagType);
            if (value == null)
                return null;
            // r is null unless the value is a single Rational; ExifReader stores an array when a
            // tag has more than one component, and such values fall through to FormatValue.
            Rational r = value as Rational;
            switch (tagType)
            {
                case TagExposureTime:
                    if (r != null)
                    {
                        // Times under one second print as a fraction: 1/250 gives 0.004 and then
                        // "1/250 sec"; 10/3000 gives about 0.00333, which rounds to "1/300 sec".
                        double seconds = r.DoubleValue();
                        if (seconds > 0 && seconds < 1)
                            return "1/" + Math.Round(1 / seconds).ToString(CultureInfo.InvariantCulture) + " sec";
                        // Times of one second or more print with at most one decimal: 5/2 gives
                        // "2.5 sec" and 2/1 gives "2 sec"; a zero time also lands here as "0 sec".
                        return seconds.ToString("0.#", CultureInfo.InvariantCulture) + " sec";
                    }
                    break;
                case TagFNumber:
                    if (r != null)
                        return "F" + r.DoubleValue().ToString("0.0", CultureInfo.InvariantCulture);
                    break;
                case TagFocalLength:
                    if (r != null)
                        return r.DoubleValue().ToString("0.0", CultureInfo.InvariantCulture) + " mm";
                    break;
                case TagOrientation:
                    // Only a single int from 1 to 8 indexes the table; 0, 9 or an array falls
                    // through to FormatValue.
                    if (value is int && (int)value >= 1 && (int)value <= 8)
                        return Orientations[(int)value];
                    break;
                case TagResolutionUnit:
                    if (value is int)
                        switch ((int)value) { case 1: return "(No unit)"; case 2: return "Inch"; case 3: return "cm"; }
                    break;
                case TagFlash:
                    if (value is int)
                        return ((int)value & 1) != 0 ? "Flash fired" : "Flash did not fire";
                    break;
            }
            // Reached by tags without a case here, such as the date tags ExifReader stores as
            // DateTime, and by values the cases above do not handle.
            return FormatValue(value);
        }
    }
}
