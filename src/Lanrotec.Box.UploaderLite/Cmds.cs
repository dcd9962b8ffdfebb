/*
 * Numeric command codes; Upload's value becomes the cmd query parameter.
 */
namespace Lanrotec.Box.UploaderLite {
    public enum Cmds {
    ServerInfo = 0x00,

    Check = 0x02,

    Upload = 4,

    Delete = 8,

    List = 128,

    Upload_swf = 256,
    }
}
