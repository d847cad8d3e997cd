/*
 * Numbers the main menu choices. The value typed at the prompt is cast straight to this enum, so
 * each value must equal the number printed beside its menu entry, and 0 means no action.
 */
using DirectShowLib;
using Emgu.CV;
using Emgu.CV.UI;
using Emgu.CV.Structure;

enum eOpCode
{
    NO_CODE             = 0,
    SET_CAMERA          = 1,
    LIST_CAMERAS        = 2,
    SHOW_CAMERA         = 3,
    SET_PATTERN         = 4,
    SHOW_PATTERN        = 5,
    SET_CALIBRATION_FILE= 6,
    SHOW_CALIBRATION_FILE=7,
    ADD_SNAPSHOT        = 8,
    LIST_SNAPSHOTS      = 9,
    SHOW_SNAPSHOT       = 10,
    REMOVE_SNAPSHOT     = 11,
    CALIBRATE           = 12,
    SHOW_CALIBRATION    = 13,
    SAVE_CALIBRATION    = 14,
    LIST_CORNER_IMAGES  = 15,
    SHOW_CORNER_IMAGE   = 16,
    EXIT                = 17,
}
