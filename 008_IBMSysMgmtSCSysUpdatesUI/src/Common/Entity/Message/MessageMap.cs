using System.Collections;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Message
{
  ///<summary>
  /// The message map for the Systems Update of Flash System Management.
  /// This class is responsible for mapping the message module in Flash Systems
  /// Management.
  ///</summary>
  public class MessageMap
  {
    #region data

    /// <summary>
    /// The static Hashtable for the behavior of message table
    /// </summary>
    public static Hashtable messageMap = new Hashtable();

    #endregion

    #region construction
    ///<summary>
    /// MessageMap Construction which calls setHashtable
    ///</summary>
    public MessageMap()
    {

      setHashtable();
    }
    #endregion

    private void setHashtable()
    {
    }


    #region methods

    /// <summary>
    /// Get the capability ID mapping to the message ID
    /// </summary>
    /// <param name="msgID"> The message ID. </param>
    /// <returns> A capability ID. </returns>
    public static string getMsgCapID(string msgID)
    {
      // Hashtable returns null for a missing key, so a missing key and a key stored with a null
      // value both give empty text. A null msgID throws instead.
      if (messageMap[msgID] != null)
      {
        // Values are stored as objects, so ToString gives the text form of whatever was put in the
        // shared static table.
        return messageMap[msgID].ToString();
      }
      else
      {
        return "";
      }
    }
    #endregion
  }
}
