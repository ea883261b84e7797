#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MobileTrans;
using MonoMac.Foundation;
using MobileTrans.UI;
using WMM.Device;
#endregion

namespace A {
[global::System.ComponentModel.DesignerCategory("Code")]
public partial class WHI : UII
{
  /// <summary>
  /// Sum of QB over non-system, non-FD apps on hm; reset by every Z call, filled only when hn.FB is
  /// set, and reported through CB.
  /// </summary>
  private long totalAppsSize;
  /// <summary>
  /// When false, the install loop in AB gives up after the first failed attempt; when true it looks
  /// the target up again and retries.
  /// </summary>
  private bool ey;
  /// <summary>
  /// When true, AB installs nothing and sets every item to MII.EB instead.
  /// </summary>
  private bool ez;
  /// <summary>
  /// Id of the app the scan leaves out; replaced by hl.ZB.WC when the XACopySkippedApps option is
  /// set and hl.ZB exists.
  /// </summary>
  private string helperAppId = MKI.I(12896);
    
  #region Initialize
  public WHI(Int32 I, CBI Z, CBI AB, GII BB)
    : base(I, Z, AB, BB)
  {
    hp = TransferContent.kTransferContent_Application;
  }
  #endregion
    /// <summary>
    /// Static map from WC to ZC for the installable apps on hm, rebuilt by each Z call and shared
    /// by all WHI instances; a repeated WC keeps only its first entry.
    /// </summary>
    public static Dictionary<string, string> ev = new Dictionary<string, string>();
    #region ScanStep

    /// <summary>
    /// Adds one WII per hl app that is neither FD nor flagged HYH.F.I, leaving out the one whose WC
    /// matches helperAppId ignoring case. Indexes start at hf + 1 and Weight ends as the count: hf
    /// = 4 with three such apps gives indexes 5, 6, 7 and Weight 3.
    /// </summary>
    protected override void I()
    {
      ((SII) this).Name = BJN.I(MKI.I(11214), MKI.I(11243));
      var count = 0;
      var index = hf + 1;
      
      // DB is cast to ConvertOptions and masked, so only the XACopySkippedApps bit decides.
      if(((ConvertOptions)(int)this.hl.DB & ConvertOptions.XACopySkippedApps)
      == ConvertOptions.XACopySkippedApps)
      {
        if(this.hl.ZB != null)
        {
            this.helperAppId = this.hl.ZB.WC;
        }
      }
      
      // With hl.IB null no item is added and Weight ends at 0.
      if(hl.IB != null)
      {
        foreach (HYH app in hl.IB.MS)
        {
          // An app counts as a system app when the HYH.F.I flag is set in ED.
          bool isSystemApp = ((app.ED & HYH.F.I) == HYH.F.I);          
          if(!app.FD && !isSystemApp && String.Equals(app.WC, helperAppId, StringComparison.OrdinalIgnoreCase))
          {
            //不备份助手程序
            continue;
          }
          
          if (!app.FD && !isSystemApp)
          {
            var item = new WII(this, index, app.XC, hf, app);
            // hq accumulates the bytes of every scanned app and is what BB reports.
            hq += app.QB;
            ((ICollection<LII>) ((SII) this).Items).Add(item);
            ++count;
            ++index;
          }
        }
      }
      // update item count

      ((SII) this).Weight = count;
    }
    #endregion

    #region CheckStep

    /// <summary>
    /// HB is TII.Z while loading and TII.AB when done; if hn.EB is set after the first load, it
    /// returns early with HB still TII.Z and ev and totalAppsSize left as they were.
    /// </summary>
    public override void Z()
    {
      ((SII) this).HB = TII.Z;

      // KMI.I may return null, which skips this load; sizes are requested only when hn.FB is set.
      NBI source = KMI.I(hm.IB);
      if (source != null)
      {
        OBI mode = OBI.Items;
        if (hn.FB)
          mode = OBI.ItemsAndSizes;
        ho = source.ZB(mode, null, NLI.I);
        if (ho != null)
        {
          ((IAsyncTaskEvents) ho).StepChanged += ((SII) this).OnTaskStep;
          ho.BE();
          ho = MLI.I;
        }
      }
      
      if (hn.EB)
        return;

      totalAppsSize = 0;
      // When SyncState is not ZGK.I the list is resynced first, so the loop below reads current
      // entries.
      if (((VGK) hm.IB.MS).SyncState != ZGK.I)
      {
        BJI.I(MKI.I(11252));
        ho = ((VGK) hm.IB.MS).Z(null, NLI.I);
        ho.BE();
        ho = MLI.I;
      }

      GYH apps = hm.IB.MS;
      ev.Clear();
      // Walks the list backwards, so for a repeated WC the ZC of the app nearest the end is kept.
      for (int i = apps.Count - 1; i >= 0; i--)
      {
        HYH item = apps[i];
        bool isSystemApp = ((item.ED & HYH.F.I) == HYH.F.I);
        if(!item.FD && !isSystemApp)
        {
          if(hn.FB)
            totalAppsSize += item.QB;
          
          if(!ev.ContainsKey(item.WC))
            ev.Add(item.WC, item.ZC);
        }
      }
      
      ((SII) this).HB = TII.AB;
    }
    #endregion

    #region Execute

    /// <summary>
    /// With hn.FB set, it first runs GF and an AB task on every non-FD, non-system app on hm. It
    /// then installs the items in order and returns false as soon as hn.EB is seen. Items that
    /// reach MII.FB count as completed.
    /// </summary>
    public override bool AB()
    {
      if (hn.FB)
      {
        var apps = hm.IB.MS;        
        for (int i = apps.Count - 1; i >= 0; i--)
        {
          HYH _app = apps[i];
          if (!_app.FD)
          {
            if (((_app.ED & HYH.F.I) == HYH.F.I))
              continue;
            
            _app.GF();
            ho = _app.AB(null, NLI.I);
            ho.BE();
            ho = MLI.I;
          }
        }
      }

      ((SII) this).HB = TII.AB;

      ((SII) this).HB = TII.BB;
      
      // hs must name the current item before its install starts, because OnInstallCompleted writes
      // the outcome to hs.
      foreach (WII item in (IEnumerable<LII>) ((SII) this).Items)
      {
        if (hn.EB)
          return false;

        hs = item;

        if (!ez)
        {
          ((LII) item).Z = MII.AB;
          // ht is set to one, and hu is raised once after the install loop whatever its outcome.
          item.ht = 1;
          item.hu = 0;
          // The app comes from the item's Tag; NTB wraps it as the upload progress callback.
          var _app = JNI.I(((LII) item).Tag);
          NTB uploadProgressCallback = new NTB(_app, false);
          ho = MLI.I;
          while (true)
          {
            // The lookup path joins the app's Title and WC, passes them through ZOK.I with '_',
            // and adds MB. A failed lookup ends the attempts.
            string path = ILI.I(ZOK.I(ILI.I(_app.Title, MKI.I(3616), _app.WC), '_'), MKI.I(11321), _app.MB);
            HYH target = hm.IB.MS.I(path);
            if (target == null)
              break;

            // GB starts the install; its result arrives in OnInstallCompleted, which sets the
            // item's state.
            ho = target.GB(uploadProgressCallback, JYH.None, KYH.I, new SyncCompletedHandler(this.OnInstallCompleted), NLI.I);
            if (ho == null)
              break;
                      
            // When KNI.I yields a copier, the app's fields are copied onto the target before the
            // task runs.
            HHK copier = KNI.I(target);
            if(copier != null)
              copier.ND(_app);
            
            ((BGK) ho).EE += ((UII) this).OnItemProgress;
            
            // A true BE result ends the loop; otherwise AAB is called on the target before a retry
            // or exit.
            if(ho.BE())
            {
              ho = MLI.I;
              break;
            }
            
            target.AAB();
            ho = MLI.I;

            if(!ey)
              break;
          }
          
          item.hu++;
          ho = MLI.I;
          
        }
        else
        {
          ((LII) item).Z = MII.EB;
        }

        // Only items set to MII.FB by IB count towards completion; failed and skipped items do
        // not.
        if (((LII) item).Z == MII.FB)
          ((SII) this).AddCompleted(1, true);
      }
      
      // The mask keeps only B and C; an explicit save runs when B is set and C is clear, and only
      // its success sets TII.DB.
      if ((hm.IB.MS.BB & (HGK.B | HGK.C)) == HGK.B)
      {
        var cbx = ((BHK) hm.IB.MS).AB(new SyncCompletedHandler(((SII) this).OnSyncCompleted), NLI.I);
        ho = cbx;
        if(cbx!=null)
        {
          if (cbx.BE())
            ((SII) this).HB = TII.DB;
        }
        ho = MLI.I;
      }
      else
      {
        ((SII) this).HB = TII.DB;
      }
      
      return true;
    }

    /// <summary>
    /// Completion may arrive off the main thread, so IB is marshalled onto it.
    /// </summary>
    private void OnInstallCompleted(object sender, SyncCompletedEventArgs e)
    {
      NSAction action = delegate
      {
        IB(sender, e);
      };
      
      base.InvokeOnMainThread(action);
    }

    /// <summary>
    /// Sets the installed item's state; a failed install gets the message of its error code.
    /// </summary>
    private new void IB(object sender, SyncCompletedEventArgs e)
    {
      // Only IHK.I counts as success; every other result is a failure.
      if (e.Result == IHK.I)
      {
        ((LII) hs).Z = MII.FB;
        return;
      }
      hs.Message = HB(e.ErrorCode, e.Error != null ? e.Error.Message : string.Empty);
      ((LII) hs).Z = MII.DB;
    }
    
    public static string HB(int I, string Z)
    {
      string e = string.Empty;
      switch ((WMM.Device.Android.AndroidAppInstallErrorCode) I)
      {
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Insufficient_Space:
          e = BJN.I(MKI.I(11324), MKI.I(11363));
          break;

        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_File_Not_Exist:
          e = BJN.I(MKI.I(11394), MKI.I(11445));
          break;

        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_App_Internal_Error:
          e = BJN.I(MKI.I(11488), MKI.I(11541));
          break;

        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Device_Not_Connected:
          e = BJN.I(MKI.I(11586), MKI.I(11627));
          break;

        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_File_In_Blacklist:
          e = BJN.I(MKI.I(11660), MKI.I(11731));
          break;

        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_File_In_Whitelist:
          e = BJN.I(MKI.I(11794), MKI.I(11855));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Device_Disconnected:
          e = BJN.I(MKI.I(11908), MKI.I(11943));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_File_Open:
          e = BJN.I(MKI.I(11970), MKI.I(12021));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Apk_Not_Valid:
          e = BJN.I(MKI.I(12064), MKI.I(12127));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Install_Cancel:
          e = BJN.I(MKI.I(12182), MKI.I(12255));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Go_Back_Cancel:
          e = BJN.I(MKI.I(12320), MKI.I(12379));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Install_Exception:
          e = BJN.I(MKI.I(12430), MKI.I(12493));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Insufficient_Battery:
          e = BJN.I(MKI.I(12548), MKI.I(12601));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_App_Was_Removed:
          e = BJN.I(MKI.I(12646), MKI.I(12707));
          break;
        
        case WMM.Device.Android.AndroidAppInstallErrorCode.Error_Insufficient_Host_Space:
          e = BJN.I(MKI.I(12760), MKI.I(12831));
          break;

        default:
          e = Z;
          break;
        
      }
      return e;
    }
    #endregion

    #region Progress

    /// <summary>
    /// Bytes found by the scan, paired with CB below, which stays zero unless hn.FB was set during
    /// Z.
    /// </summary>
    public override Int64 BB
    {
      get { return hq; }
    }
    public override Int64 CB
    {
      get { return totalAppsSize; }
    }
    
    #endregion
}

[global::System.ComponentModel.DesignerCategory("Code")]
public class XHI : UII
{
  #region Initialize

  public XHI(Int32 I, CBI Z, CBI AB, GII BB)
    : base(I, Z, AB, BB)
  {
    hp = TransferContent.kTransferContent_Music;
  }

  #endregion

  #region ScanStep

  /// <summary>
  /// Weight comes from the file count before any item is added; a null hl.MB gives Weight 0 and no
  /// items.
  /// </summary>
  protected override void I()
  {
    ((SII) this).Name = BJN.I(MKI.I(12945), MKI.I(12978));
    ((SII) this).Weight = hl.MB != null ? hl.MB.JN.Count : 0;

    if (hl.MB == null)
      return;

    var index = hf + 1;
    foreach (IDI file in hl.MB.JN)
    {
      // The item title joins the file's Title and MB with '.' through QKI.I.
      WII item = new WII(this, index, QKI.I(file.Title, '.', file.MB), hf, file);
      hq += file.QB;

      ((ICollection<LII>) ((SII) this).Items).Add(item);
      ++index;
    }
  }

  #endregion

  #region CheckStep

  /// <summary>
  /// Returns false without work when hn.EB is already set; otherwise it returns true even when the
  /// copy stops early on cancel.
  /// </summary>
  public override bool AB()
  {
    if (hn.EB)
      return false;
   
    CalculateSizes();
    
    CopyFiles();
    
    return true;
  }
  
  /// <summary>
  /// Unlike WHI.Z it never checks hn.EB, so it always ends with HB at TII.AB.
  /// </summary>
  public override void Z()
  {
    ((SII) this).HB = TII.Z;
    
    NBI source = KMI.I(hm.MB);
    if(source!=null)
    {
      OBI mode = OBI.Items;
      if(hn.FB)
        mode = OBI.ItemsAndSizes;
      ho = source.ZB(mode, null, NLI.I);
      if (ho != null)
      {
        ((IAsyncTaskEvents) ho).StepChanged += ((SII) this).OnTaskStep;
        ho.BE();
        ho = MLI.I;
      }
    }
    // totalSize is reset on every run and filled only when hn.FB is set.
    totalSize = 0;
    
    FDI target = hm.MB;

    if (target.SyncState != ZGK.I)
    {
      BJI.I(MKI.I(12991));
      ho = target.Z(null, NLI.I);
      ho.BE();
      ho = MLI.I;
    }    

    if (hn.FB)
    {
      foreach (IDI file in target.JN)
      {
        totalSize += file.QB;
      }
    }
    
    ((SII) this).HB = TII.AB;
  }


  /// <summary>
  /// Runs a YB task on hm.MB; when hn.EB is set it returns before the task and leaves HB untouched.
  /// </summary>
  private void CalculateSizes()
  {
    BJI.I(MKI.I(13060));
    
    if(hn.EB)
      return;
    NBI source = KMI.I(hm.MB);
    if(source != null)
    {
      OBI mode;
      if (hn.FB)
        mode = OBI.ItemsAndSizes;
      else
        mode = OBI.Items;
      ho = source.YB(mode, null, NLI.I);
      if(ho != null)
      {
        ho.BE();
      }
      ho = MLI.I;
    }
    
    ((SII) this).HB = TII.AB;
  }
  
  /// <summary>
  /// Copies the items one by one. Batch mode is used only when hm.MB has HGK.AB and QNI.I returns a
  /// batch other than PNI.I; TE then says whether the next items go into the batch.
  /// </summary>
  private void CopyFiles()
  {
    ((SII) this).HB = TII.BB;
    
    FDI target = hm.MB;

    bool flag = (target.BB & HGK.AB) == HGK.AB;
    var batch = PNI.I;
    if (flag)
    {
      batch = QNI.I(target);
      flag = (batch != PNI.I);
    }

    bool inBatch = false;
    // batchSize stays 50 unless a batch supplies XE.
    int batchSize = 50;
    if (flag)
    {
      batchSize = batch.XE;
      inBatch = batch.TE();
    }

    int pending = 0;
    try
    {
      foreach (WII item in (IEnumerable<LII>) ((SII) this).Items)
      {
        if (hn.EB)
        {
          return;
        }

        hs = item;

        ((LII) item).IsAsync = inBatch;

        ((LII) item).Z = MII.AB;
        // RNI.I gets the source file from the item's Tag.
        var source = RNI.I(((LII) item).Tag);
        
        // A null copy gets no categories and no completion; outside batch mode each copy is
        // counted at once, while batched copies are left to the flush.
        var copied = CopyFile(source, inBatch);
        if (copied !=null)
        {
          CopyCategories(source, copied, inBatch);
          ++pending;
        }
        
        if (!inBatch && copied !=null)
        {
          ((SII) this).AddCompleted(1, true);
        }

        if (hn.EB)
        {
          return;
        }

        // With batchSize 50, the 50th successful batched copy flushes through AQK.I, pending
        // resets to 0, and TE decides whether the next copies stay batched.
        if (inBatch && pending >= batchSize)
        {
          ho = AQK.I(batch, null, NLI.I);
          ho.BE();
          ho = MLI.I;

          pending = 0;
          inBatch = batch.TE();
        }
      }

      // The save task for the hm category list is run here only outside batch mode.
      AGK y = ((EHK)((SXH)hm.MB).SK).AB(null, null, NLI.I);
      if (y != null && !inBatch)
      {
        ho = y;
        y.BE();
        ho = MLI.I;
      }
     
      // B set with C clear needs an explicit save whose success sets TII.DB; otherwise TII.DB is
      // set here only outside batch mode, leaving the flush in finally to decide.
      if ((hm.MB.BB & (HGK.B | HGK.C)) == HGK.B)
      {
        y = ((EHK)hm.MB).AB(new SyncCompletedHandler(((SII) this).OnSyncCompleted), null, NLI.I);
        if (y != null)
        {
          ho = y;
          if (y.BE())
            ((SII) this).HB = TII.DB;
          ho = MLI.I;
        }
        else
        {
          ((SII) this).HB = TII.DB;
        }

      }
      else if (!inBatch)
      {
        ((SII) this).HB = TII.DB;
      }
    }
    finally
    {
      // Runs even after a cancel or exception: a cancelled batch is aborted, otherwise the items
      // still pending are flushed before the rollback check below, and the flush ends the run in
      // the done state unless the explicit save step above decides it.
      if (inBatch)
      {
        if (hn.EB)
        {
          batch.UE();
        }
        else
        {
          ho = AQK.I(batch, null, NLI.I);
          if (ho.BE() && (hm.MB.BB & (HGK.B | HGK.C)) != HGK.B)
            ((SII) this).HB = TII.DB;
          ho = MLI.I;
          pending = 0;

        }

      }

      // Any outcome other than TII.DB rejects the pending changes to both the file list and the
      // category list of hm.MB.
      if (((SII) this).HB != TII.DB)
      {
        hm.MB.JN.RejectChanges();
        hm.MB.SK.RejectChanges();
      }
    }
  }

  /// <summary>
  /// Mirrors each source category, except kinds B and FB, onto hm by title, creating it when
  /// missing, and links the copy to it when the source file is a member. Returns false when either
  /// file is null or a forced write run outside batch mode fails.
  /// </summary>
  private bool CopyCategories(MXH source, MXH copied, bool inBatch)
  {
    if (source == null || copied == null)
      return false;

    bool result = true;
    FDI target = hm.MB;
    KCI sourceCategories = hl.MB.SK;
    KCI targetCategories = target.SK;
    Object sourceKey = source.TB;

    // With DHK.C set on the target list, each new category is written at once through BQK.I.
    bool IsForceWrite = (targetCategories.BB & DHK.C) == DHK.C;
    
    foreach (LCI category in sourceCategories)
    {
      switch (category.Kind)
      {
        case BYH.B:
        case BYH.FB:
          continue;
      }

      LCI match = NNI.I;
      string title = string.Empty;

      bool linked = true;
      
      // A member matches when its KL equals the source TB or has the same ToString text; with no
      // match the title stays empty, so no category is created below.
      if (category.HBB != null && category.HBB.Count > 0)
      {
        foreach (OCI member in category.HBB)
        {
          var memberKey = member.KL;
          if (sourceKey != null && (sourceKey.Equals(memberKey) || memberKey != null && sourceKey.ToString().Equals(memberKey.ToString())))
          {
            title = category.Title;
            foreach (LCI existing in targetCategories)
            {
              if (string.Equals( category.Title,existing.Title) )
              {
                match = existing;
                title = category.Title;
                break;
              }
            }
            break;
          }
        }

      }
      else
      {
        // Categories without members are still mirrored by title but get no link to the copy.
        linked = false;
        title = category.Title;
        foreach (LCI existing in targetCategories)
        {
          if (string.Equals( category.Title,existing.Title) )
          {
            match = existing;
            break;
          }
        }
      }

      if (match == null)
      {
        if (string.IsNullOrEmpty(title))
        {
          continue;
        }

        // When KNI.I yields a copier, the new category takes the source category's fields.
        match = targetCategories.I(title);
        HHK copier = KNI.I(match);
        if(copier!=null)
          copier.ND(category);

        if (IsForceWrite)
        {
          ho = BQK.I(match);
          if (ho != null)
          {
            if (!inBatch)
              result &= ho.BE();
            ho = MLI.I;
          }
        }
      }

      if (match != null)
      {
        // Only categories matched through membership gain the copy's TB as a member.
        if (linked)
          match.HBB.I(copied.TB);
      }
    }

    return result;
  }

  #region Helpers
  /// <summary>
  /// Returns name unchanged when files is null or no file's KB equals it ignoring case.
  /// </summary>
  private string GetUniqueName(HDI files, string name)
  {
    var e = name;
    if (files != null)
    {
        bool renamed = true;
        while (renamed)
        {
            renamed = false;
            foreach(IDI file in files)
            {
                // Each match alters the name through FJI.qd and the search goes on with the altered
                // name; the files are then checked again against it.
                if (String.Compare(file.KB, e, true) == 0)
                {
                    e = FJI.qd(e);
                    renamed = true;
                }
            }
        }
    }
    return e;
  }

  /// <summary>
  /// Keeps the source KB only when both sides have EXH.SELECTION_1; otherwise it builds a name from
  /// Title and the source LB's extension. RPK.Z then applies '_', and GetUniqueName avoids a clash
  /// in the target list.
  /// </summary>
  private MXH CopyFile(MXH source, bool inBatch)
  {
    FDI sourceStore = hl.MB;
    FDI targetStore = hm.MB;
    string sourceName = source.KB;
    string targetName = sourceName;
    string extension = System.IO.Path.GetExtension(source.LB);  
    bool targetKeepsNames = (hm.NB.IC & EXH.SELECTION_1) == EXH.SELECTION_1;
    bool sourceKeepsNames = (hl.NB.IC & EXH.SELECTION_1) == EXH.SELECTION_1;
    bool keepName = (sourceKeepsNames && targetKeepsNames);
    if(!keepName)
    {
      targetName =  ZKI.I(source.Title, extension);
    }
    
    targetName = RPK.Z(targetName, '_');
    
    // When FJI.I does not accept the source name for the target's GC, the extension is swapped for
    // the target's FormatExt and CopyContent is told to convert.
    bool convert = !FJI.I(targetStore.GC, sourceName);
    if (convert)
    {
      targetName = System.IO.Path.ChangeExtension(targetName, targetStore.HC.FormatExt);
    }

    targetName = GetUniqueName(targetStore.JN, targetName);

    // The target entry is created before its content is copied; a null entry or a failed copy both
    // give null.
    MXH copied = targetStore.JN.I(targetName, source.RM);
    if (copied != null)
    {
        if (!CopyContent(source, copied, sourceName, targetName, sourceStore, targetStore, convert, inBatch))
        {
            return null;
        }
    }

    return copied;
  }
  #endregion

	#endregion

  #region Progress

  public override Int64 BB
  {
    get { return hq; }
  }

  public override Int64 CB
  {
    get { return totalSize; }
  }

  #endregion

  /// <summary>
  /// Sum of hm.MB file sizes from Z, zero unless hn.FB was set.
  /// </summary>
  private Int64 totalSize;
  
}
}
