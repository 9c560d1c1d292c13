/*
 * Saves, uploads and loads house designs as packed archives, and captures camera screenshots for
 * them. A local save writes House.xml and tile data into the user cache directory, packs them with
 * the screenshot through HPackCompress, then deletes the loose files. An upload is a chain of
 * event callbacks: the screenshot upload raises PostImageUploaded, which obtains a file guid,
 * repacks the house with the returned URLs as link entries, and starts a house upload whose event
 * ends in PostHouseUploaded. At every stage a failure sets IsSuccess to false on the
 * CommonListener and fires it, and any house info swapped in for the save is put back. Loading
 * unpacks into the cache directory, loads tile data and House.xml, then downloads the background
 * images named in the archive's links.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using MinoLix.HUD;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.CameraMgr;
using MinoLix.Network;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Game;
using MinoLix.Game.Event;
using MinoLix.Impl;
using Edit3D = MinoLix.Edit3D;


namespace MinoLix.Game {
    /// <summary>
    /// Reached through TSingleton, so every save, upload and load shares one instance and the one
    /// House singleton it edits.
    /// </summary>
    public class GameClient : TSingleton<GameClient>
    {
        /// <summary>
        /// Name of the temporary house file inside the cache directory; the save, upload and load
        /// paths all combine it with that directory.
        /// </summary>
        private const string HOUSE_FILENAME = "House.xml";
        private const string SCREENSHOT_FILENAME = "ScreenShot.jpg";

        /// <summary>
        /// Final JPG size after scaling. The camera-based capture renders at 1000x850 and scales
        /// down to 400x340, which keeps the same 1.176 aspect ratio.
        /// </summary>
        private const int SCREENSHOT_WIDTH = 400;
        private const int SCREENSHOT_HEIGHT = 340;

        public int GetScreenShotWidth() {
            return GameClient.SCREENSHOT_WIDTH;
        }
        public int GetScreenShotHeight() {
            return GameClient.SCREENSHOT_HEIGHT;
        }

        /// <summary>
        /// Full path of the cached screenshot, built from the user's cache directory.
        /// </summary>
        public static string GetScreenshotName() { return Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), SCREENSHOT_FILENAME); }

        /// <summary>
        /// Saves to a local archive at strPath with no network. The house type from the
        /// SavingOptions in cbPostSave's user data is applied only while House.xml is written, and
        /// the previous info is restored right after. On success cbPostSave fires without any
        /// change to IsSuccess.
        /// </summary>
        public IEnumerator SaveGamePure(string strPath, string strScreenShot, SimpleListener cbPreSave = null, CommonListener cbPostSave = null)
        {
            if (null != cbPreSave) cbPreSave.Fire();

            // 更新缓存，必须先删除之前的缓存。
            string cachePath = Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), HOUSE_FILENAME);
            // The stale file must go first, because a later File.Exists check decides whether
            // House.xml goes into the archive.
            FileHelper.DeleteFile(cachePath);

            // 修改一下HouseType
            HouseInfo oldInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
            // Two separate copies: one gets the override and the other is kept untouched for the
            // restore.
            HouseInfo houseInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
            if (null != cbPostSave)
            {
                SavingOptions options = cbPostSave.GetUserData() as SavingOptions;
                if (options != null)
                {
                    houseInfo.m_eHouseType = options.eHouseType;
                }
            }

            // 临时设置HouseType，保存后立马设置回旧的info
            TSingleton<House>.Instance().SetHouseInfo(houseInfo, false);
            // 保存House.xml
            if (!TSingleton<House>.Instance().SaveXml(cachePath))
            {
                // The original info is restored before failure is reported, so the house never
                // keeps the temporary type.
                TSingleton<House>.Instance().SetHouseInfo(oldInfo, false);
                if (null != cbPostSave)
                {
                    cbPostSave.IsSuccess = false;
                    cbPostSave.Fire();
                }
                yield break;
            }

            TSingleton<House>.Instance().SetHouseInfo(oldInfo, false);

            List<string> Files = new List<string>();
            // Missing files are skipped without error; a missing screenshot just leaves it out of
            // the archive.
            if (File.Exists(cachePath)) Files.Add(cachePath);
            if (File.Exists(strScreenShot)) Files.Add(strScreenShot);

            // 保存户型数据
            string tileDataPath = TSingleton<MinoLix.TileSpace.TileDataManager>.Instance().SaveTileDataPacks(cachePath);
            // SaveTileDataPacks is given the House.xml path and returns the path it wrote, which
            // is added only if that file exists.
            if (File.Exists(tileDataPath)) Files.Add(tileDataPath);

            // An empty link list, since a local save has no uploaded URLs to record.
            if (!HPackCompress.PackFiles(strPath, Files, new List<LinkInfo>()))
            {
                if (null != cbPostSave)
                {
                    cbPostSave.IsSuccess = false;
                    cbPostSave.Fire();
                }
                Debug.LogWarning("[PostImageUploaded] pack files failed.");
                yield break;
            }
            // The loose files, including the caller's screenshot, are deleted only after a
            // successful pack; when packing fails they stay in place.
            for (int i = 0; i < Files.Count; ++i)
                FileHelper.DeleteFile(Files[i]);

            if (null != cbPostSave)
                cbPostSave.Fire();
                
            TSingleton<UIHelper>.Instance().LogMessage("保存成功！", MessageColor.Black);
            yield return 1;
        }

        /// <summary>
        /// Only starts the screenshot upload and returns at once. The house is saved, packed and
        /// uploaded later in WaitForPostImageUploaded, when the uploader raises the registered
        /// event.
        /// </summary>
        public IEnumerator UploadGame(string strPath, string strScreenShot, 
        	SimpleListener cbPreSave = null, CommonListener cbPostSave = null)
        {
            if (null != cbPreSave) 
                cbPreSave.Fire();

            // 更新缓存，必须先删除之前的缓存。
            string cachePath = Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), HOUSE_FILENAME);
            // The stale cached House.xml is removed here; the new one is written after the image
            // upload succeeds.
            FileHelper.DeleteFile(cachePath);

            // With no listener there are no options, so the 2D branch is taken.
            SavingOptions options = cbPostSave != null ? cbPostSave.GetUserData() as SavingOptions : null;

            string uploadUrl = TSingleton<URLconfig>.Instance().Upload2DImageUrl;
            // A 3D house sends the screenshot to the 3D image URL with an empty third argument.
            // Every other case uses the 2D URL and also passes the house's background images from
            // GetAllBgImg.
            if (options != null && HouseType.e_3DType == options.eHouseType)        // 判断是否是3D户型
            {
                UploadImgFileEvent uploadEvent = new UploadImgFileEvent(strPath, strScreenShot, cachePath, cbPostSave);
                // The listener is registered before the uploader is created, so the completion
                // event has a handler when it is raised.
                TSingleton<EventDispatcher>.Instance().RegistEventListener(uploadEvent, PostImageUploaded);
                uploadUrl = TSingleton<URLconfig>.Instance().Upload3DImageUrl;
                // upload a new house, upload screenshot first
                ThreadHelper.CreateUploader<UploadImageFile>(uploadUrl, strScreenShot, "", uploadEvent);
            }
            else
            {
                UploadImgFileEvent uploadEvent = new UploadImgFileEvent(strPath, strScreenShot, cachePath, cbPostSave);
                TSingleton<EventDispatcher>.Instance().RegistEventListener(uploadEvent, PostImageUploaded);
                // upload a new house, upload screenshot first
                ThreadHelper.CreateUploader<UploadImageFile>(uploadUrl, strScreenShot,
                     TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetAllBgImg(), uploadEvent);
            }
            
            yield return 0;
        }

        /// <summary>
        /// Event handler for the screenshot upload. It hands the work to a coroutine on the
        /// SystemManager component so the follow-up steps can yield across frames, for example
        /// while waiting for a server guid.
        /// </summary>
        private void PostImageUploaded(EventBase eb)
        {
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(EnumPostImageUploaded(eb));
        }

        /// <summary>
        /// Thin wrapper so the coroutine started above runs WaitForPostImageUploaded as a nested
        /// routine.
        /// </summary>
        private IEnumerator EnumPostImageUploaded(EventBase eb)
        {
            yield return WaitForPostImageUploaded(eb);
        }

        /// <summary>
        /// Second stage of an upload. It builds the house archive from the image upload result and
        /// starts the house file upload. Every failure path fails the listener, logs, sets
        /// OpenOrder to false on the Edit3D model and stops.
        /// </summary>
        private IEnumerator WaitForPostImageUploaded(EventBase eb)
        {
            UploadImgFileEvent uploadEvent = eb as UploadImgFileEvent;
            // Only an UploadImgFileEvent carries the paths and listener needed here, so any other
            // event type throws.
            if (null == uploadEvent)
                throw new System.InvalidOperationException("[PostImageUploaded] you need to set an UploadImgFileEvent instance.");

            // Failure here happens before the house info has been touched, so there is nothing to
            // restore.
            if (!uploadEvent.Success)
            {
                if (null != uploadEvent.SaveLoadListener)
                {
                    uploadEvent.SaveLoadListener.IsSuccess = false;
                    uploadEvent.SaveLoadListener.Fire();
                }
                TSingleton<UIHelper>.Instance().LogMessage("上传存档截图失败，请重试 ！" + uploadEvent.ErrorMessage, MessageColor.Black);
                Debug.LogWarning("[PostImageUploaded] upload image failed: " + uploadEvent.ErrorMessage);
           		TSingleton<UIController>.Instance().GetModel<Edit3D.Edit3DView, Edit3D.Edit3DModel>().OpenOrder = false;
                yield break;
            }

			// The uploaded screenshot is passed on to the auto-save manager once the upload has
			// succeeded.
			TSingleton<MinoLix.AutoSaveMgr.AutoSaveManager>.Instance().SaveScreenShot(uploadEvent.ImagePath);

            // 上传成功户型图后再上传存档文件
           
            // backup house and fill in new info.
            HouseInfo   oldInfo     = TSingleton<House>.Instance().GetHouseInfoCopy();
            // As in SaveGamePure, one copy is modified and one is kept for the restore. Here the
            // modified copy stays installed if the upload succeeds.
            HouseInfo   houseInfo   = TSingleton<House>.Instance().GetHouseInfoCopy();

            if (null != uploadEvent.SaveLoadListener)
            {
                SavingOptions savingOptions = uploadEvent.SaveLoadListener.GetUserData() as SavingOptions;
                if (null != savingOptions)
                {
                    houseInfo.m_eHouseType = savingOptions.eHouseType;
                }
            }

            // Guid choice. An existing house keeps its guid. A new house uses the template guid
            // that matches oldInfo's type, or else asks the server. For example, a new 3D house
            // with an empty m_strInitPlanGuid requests a guid for houseInfo's type, which may be
            // the overridden one.
            string savedFileGuid = oldInfo.m_strFileGuid;
            if (oldInfo.IsNew())
            {
                //如果是新建户型则需要获取新建标识名
                // 使用模板创建新建户型，此时需要用模板的guid
                if (oldInfo.m_eHouseType == HouseType.e_2DType && !string.IsNullOrEmpty(oldInfo.m_strInitHouseGuid))
                {
                    savedFileGuid = oldInfo.m_strInitHouseGuid;
                }
                else if (oldInfo.m_eHouseType == HouseType.e_3DType && !string.IsNullOrEmpty(oldInfo.m_strInitPlanGuid))
                {
                    savedFileGuid = oldInfo.m_strInitPlanGuid;
                }
                else
                {
                    GuidGetter getter = GuidGetter.CreateGuidAsync(houseInfo.m_eHouseType);
                    // The coroutine waits on the AsyncNetOp until the guid request completes.
                    yield return new AsyncNetOp(getter);
                    savedFileGuid = getter.GetServerGuid();
                    // An empty guid aborts the upload. The house info has not been replaced yet,
                    // so no restore is needed.
                    if (string.IsNullOrEmpty(savedFileGuid))
                    {
                        if (null != uploadEvent.SaveLoadListener)
                        {
                            uploadEvent.SaveLoadListener.IsSuccess = false;
                            uploadEvent.SaveLoadListener.Fire();
                        }
                        TSingleton<UIHelper>.Instance().LogMessage("无法获取服务器资源，请重试 ！" + uploadEvent.ErrorMessage, MessageColor.Black);
                        Debug.LogWarning("[PostImageUploaded] Can not get server guid.");
                       	TSingleton<UIController>.Instance().GetModel<Edit3D.Edit3DView, Edit3D.Edit3DModel>().OpenOrder = false;
                        yield break;
                    }
                }
            }
            // From here on houseInfo carries the guid chosen above. The same guid is also passed
            // to the uploader.
            houseInfo.m_strFileGuid = savedFileGuid;

            // 更改HouseInfo引用
            TSingleton<House>.Instance().SetHouseInfo(houseInfo, true);
            // The floors get the background URL returned by the image upload, so the saved XML
            // refers to the uploaded copies.
            TSingleton<House>.Instance().SetFloorBgImgUrl(uploadEvent.BgPathUrl);

            // 保存House.xml
            if (!TSingleton<House>.Instance().SaveXml(uploadEvent.HousePath))
            {
                // The house info is restored to oldInfo because houseInfo was already installed.
                TSingleton<House>.Instance().SetHouseInfo(oldInfo, true);
                if (null != uploadEvent.SaveLoadListener)
                {
                    uploadEvent.SaveLoadListener.IsSuccess = false;
                    uploadEvent.SaveLoadListener.Fire();
                }
                Debug.LogWarning("[PostImageUploaded] save house xml failed.");
                TSingleton<UIController>.Instance().GetModel<Edit3D.Edit3DView, Edit3D.Edit3DModel>().OpenOrder = false;
                yield break;
            }

            // 保存户型数据
            string tileDataPath = TSingleton<MinoLix.TileSpace.TileDataManager>.Instance().SaveTileDataPacks(uploadEvent.HousePath);

            // 打包成.hs文件
            List<string> Files = new List<string>();
            // HousePath is the cachePath given to UploadImgFileEvent in UploadGame.
            if (File.Exists(uploadEvent.HousePath)) Files.Add(uploadEvent.HousePath);
            if (File.Exists(tileDataPath)) Files.Add(tileDataPath);

            // Each uploaded URL becomes a link. The first gets type 0 and later ones get 100, 101
            // and so on; for 3 URLs the types are 0, 100 and 101. LoadGame downloads only types of
            // 100 or more, as floor background index type minus 100.
            List<LinkInfo> Links = new List<LinkInfo>();
            for (int i = 0; i < uploadEvent.Urls.Count; i++)
            {
                int type = 0;
                if (i == 0)
                {
                    type = 0;
                }
                else
                {
                    type = 100 + (i - 1);
                }
                LinkInfo link = new LinkInfo(uploadEvent.Urls[i], type);
                Links.Add(link);
            }

            // The archive is written to uploadEvent.Path, the strPath given to UploadGame.
            if (!HPackCompress.PackFiles(uploadEvent.Path, Files, Links))
            {
                TSingleton<House>.Instance().SetHouseInfo(oldInfo, true);
                if (null != uploadEvent.SaveLoadListener)
                {
                    uploadEvent.SaveLoadListener.IsSuccess = false;
                    uploadEvent.SaveLoadListener.Fire();
                }
                TSingleton<UIHelper>.Instance().LogMessage("保存存档文件失败，请重试 ！" + uploadEvent.ErrorMessage, 
					MessageColor.Black);
                Debug.LogWarning("[PostImageUploaded] pack files failed.");
                TSingleton<UIController>.Instance().GetModel<Edit3D.Edit3DView, Edit3D.Edit3DModel>().OpenOrder = false;
                yield break;
            }

            // Only House.xml and the tile data are deleted here; the screenshot is not in this
            // list.
            for (int i = 0; i < Files.Count; ++i) FileHelper.DeleteFile(Files[i]);

            // Set on the houseInfo object that is passed on to the uploader below.
            houseInfo.m_strSavePath = uploadEvent.Path;

            // Only 2D and 3D houses are uploaded to the server. Any other type counts as done and
            // fires the listener without changing IsSuccess.
            if (HouseType.e_2DType == houseInfo.m_eHouseType || HouseType.e_3DType == houseInfo.m_eHouseType)
            {
                // Uploading a new house uses the Upload URL, and an existing one uses the Modify
                // URL.
                bool isModify = true;
                if (oldInfo.IsNew())
                {
                    isModify = false;
                }

                // The event carries oldInfo so PostHouseUploaded can restore it on failure and
                // tell whether the house was new.
                UploadHouseFileEvent eventUploadHouse = new UploadHouseFileEvent(oldInfo, uploadEvent.SaveLoadListener);
                TSingleton<EventDispatcher>.Instance().RegistEventListener(eventUploadHouse, PostHouseUploaded);
				
				// The current floor count is recorded on the event before the upload starts.
				eventUploadHouse.m_floorCount = TSingleton<House>.Instance().GetFloorCount();

                //添加对3D户型的处理
                if (HouseType.e_2DType == houseInfo.m_eHouseType)
                {
                    // 2D houses are sent with UploadHouseFile, and 3D plans with
                    // UploadHouseProgramFile below. Both get the same guid, data and event.
                    ThreadHelper.CreateUploader<UploadHouseFile>(isModify ? TSingleton<URLconfig>.Instance().Modify2DHouseUrl : TSingleton<URLconfig>.Instance().Upload2DHouseUrl,
                        houseInfo, savedFileGuid, uploadEvent.Data, eventUploadHouse);
                }
                else
                {
                    ThreadHelper.CreateUploader<UploadHouseProgramFile>(isModify ? TSingleton<URLconfig>.Instance().Modify3DHouseUrl : TSingleton<URLconfig>.Instance().Upload3DHouseUrl,
                        houseInfo, savedFileGuid, uploadEvent.Data, eventUploadHouse);
                }
            }
            else
            {
                if (null != uploadEvent.SaveLoadListener)
                    uploadEvent.SaveLoadListener.Fire();
            }
        }

        /// <summary>
        /// Last stage of an upload. On failure it restores the old house info and fails the
        /// listener. On success it marks the house clean, adopts the server's guid for new houses,
        /// fires the listener and clears the auto-save files.
        /// </summary>
        private void PostHouseUploaded(EventBase eb)
        {
            UploadHouseFileEvent eventHouse = eb as UploadHouseFileEvent;
            if (null == eventHouse)
                throw new System.InvalidOperationException("[PostHouseUploaded] you need to set an UploadHouseFileEvent instance.");

            if (!eventHouse.m_bSuccess)
            {
                // 上传失败，恢复旧的HouseInfo
                TSingleton<House>.Instance().SetHouseInfo(eventHouse.m_OldHouseInfo, true);
                if (null != eventHouse.saveLoadListener)
                {
                    eventHouse.saveLoadListener.IsSuccess = false;
                    eventHouse.saveLoadListener.Fire();
                }

                TSingleton<UIHelper>.Instance().LogMessage("上传存档文件失败，请重试 ！" + eventHouse.m_strErrorMessage, 
					MessageColor.Black);

                Debug.LogWarning("[PostHouseUploaded] upload hpack file failed: " + eventHouse.m_strErrorMessage);
                return;
            }

            // The house is marked clean before any listener work. A null listener returns early,
            // so clean-marking does not depend on one.
            TSingleton<House>.Instance().MarkDirty(false);
            HouseInfo info = TSingleton<House>.Instance().GetHouseInfoCopy();
            // Picks the wording of the success message by house type: one label for 3D plans,
            // another for every other type.
            string houseType = info.m_eHouseType == HouseType.e_3DType ? "方案" : "户型";
            TSingleton<UIHelper>.Instance().LogMessage(houseType + "保存成功.", MessageColor.Black);

            // Without a listener the method stops here, and the auto-save files are not deleted.
            if (null == eventHouse.saveLoadListener)
                return;

            // new upload指定username时才从网站新建标识，只是为了自动保存才指定的username
            if (eventHouse.saveLoadListener.GetUserData() is SavingOptions && eventHouse.m_OldHouseInfo.IsNew())
            {
                // Only for a new house saved with SavingOptions is the guid from the upload
                // response used; a 3D plan also pushes it to House as its id.
                info.m_strFileGuid = eventHouse.m_strHouseGuid; //通过回调设置新建标识guid
                TSingleton<House>.Instance().SetHouseInfo(info, true);
                // 户型设计需要重新维护下FloorId
                if (HouseType.e_3DType == info.m_eHouseType)
                {
                    TSingleton<MinoLix.Game.HouseManager.House>.Instance().SetHouseId(info.m_strFileGuid);
                }
                // The house is marked clean again after the info replacement above.
                TSingleton<House>.Instance().MarkDirty(false);
            }

            // The listener fires before the auto-save cleanup runs.
            eventHouse.saveLoadListener.Fire();
            // 成功保存后，删除缓存/AutoSave/下的文件
            TSingleton<MinoLix.AutoSaveMgr.AutoSaveManager>.Instance().DeleteAutoSaveFile(true);
        }

        /// <summary>
        /// Loads an archive from strPath into the current House. The one yield after cbPreLoad puts
        /// the unpacking in a later frame. Background images are downloaded one at a time before
        /// cbPostLoad fires.
        /// </summary>
        public IEnumerator LoadGame(string strPath, HpackOperation operation
            , SimpleListener cbPreLoad = null, CommonListener cbPostLoad = null)
        {
            if (null != cbPreLoad) cbPreLoad.Fire();

            yield return 1;

            string cachePath = TSingleton<UserHelper>.Instance().GetCacheDirectory();

            List<LinkInfo> links = null;
            // Unpacks into the cache directory, overwriting what was there. With
            // HpackOperation.DeleteFile a failed archive is deleted; if strPath is rooted,
            // Path.Combine returns strPath itself.
            if (!HPackCompress.UnpackFiles(cachePath, strPath, out links))
            {
                if (null != cbPostLoad)
                {
                    cbPostLoad.IsSuccess = false;
                    cbPostLoad.Fire();
                }

                if (operation == HpackOperation.DeleteFile)
                    FileHelper.DeleteFile(Path.Combine(cachePath, strPath));

                TSingleton<UIHelper>.Instance().LogMessage("加载文件失败，请重试!", MessageColor.Black);
                yield break;
            }

            // 加载户型数据
            TSingleton<MinoLix.TileSpace.TileDataManager>.Instance().LoadTileDataPacks(cachePath);

            string path = Path.Combine(cachePath, HOUSE_FILENAME);
            // LoadXml runs through InternalLoadXmlRoutine, so a parse error marks cbPostLoad as
            // failed without throwing here. The downloads below still run, and cbPostLoad fires
            // with IsSuccess false.
            yield return InternalLoadXmlRoutine(TSingleton<House>.Instance().LoadXml(path), cbPostLoad);

            // Links below 100 are skipped. For example, type 101 downloads into floor image index
            // 1.
            for (int i = 0; i < links.Count; i++)
            {
                if (links[i].m_nType >= 100)
                {
                    string url = links[i].GetUrl();
                    yield return DowloadBgImg(url, links[i].m_nType - 100);
                }
            }

            if (null != cbPostLoad)
                cbPostLoad.Fire();
        }

        /// <summary>
        /// Steps the inner coroutine by hand because C# does not allow a yield return inside a try
        /// block that has a catch clause. A LoadFloorException is logged and marks failure, and the
        /// loop then keeps stepping. Any other exception marks failure and ends the loop.
        /// </summary>
        protected IEnumerator InternalLoadXmlRoutine(IEnumerator coroutine, CommonListener cbPostLoad)
        {
            while (true)
            {
                try
                {
                    if (!coroutine.MoveNext())
                        break;
                }
                catch (LoadFloorException exp)
                {
                    // 加载户型数据出错就退出，防止构造 建筑不一致的情况下也能继续保存下去
                    TSingleton<UIHelper>.Instance().LogMessage("此户型文件数据存在错误，无法打开!", MessageColor.Black);
                    Debug.LogError(exp.Message + "\r\n" + exp.StackTrace);

                    if (null != cbPostLoad) cbPostLoad.IsSuccess = false;
                }
                catch (System.Exception exp)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("此户型文件数据存在错误，无法打开!", MessageColor.Black);
                    Debug.LogError(exp.Message + "\r\n" + exp.StackTrace);

                    if (null != cbPostLoad) cbPostLoad.IsSuccess = false;

                    break;
                }

                // Each value the inner routine yields is passed on unchanged to the outer
                // coroutine.
                yield return coroutine.Current;
            }
        }

        /// <summary>
        /// Downloads one background image into the default floor image path for imgIndex.
        /// BackgroundImgCall is registered first, so it runs when the download event is raised.
        /// </summary>
        private IEnumerator DowloadBgImg(string url, int imgIndex)
        {
            ImageDownloadEvent imageEvent = new ImageDownloadEvent(null, "");
            TSingleton<EventDispatcher>.Instance().RegistEventListener(imageEvent, BackgroundImgCall);

            //判断文件路径，格式是否符合要求
            string floorImgPath = House.GetDefaultFloorImagePath(imgIndex);
            // The extension is the text after the URL's last dot, so an URL ending in "bg.png"
            // gives the default path plus ".png". An URL with no dot appends the whole URL.
            string[] urlSets = url.Split('.');
            floorImgPath = floorImgPath + "." + urlSets[urlSets.Length - 1];

            imageEvent.ImgPath = floorImgPath;
            imageEvent.Url = url;

            ImageDownload download = ImageDownload.ImgDownload(url, floorImgPath, 30000, imageEvent);
            // The coroutine waits on the AsyncNetOp until the download finishes.
            yield return new AsyncNetOp(download);
        }

        /// <summary>
        /// Applies a downloaded background to the floors. A single floor with no background path
        /// takes the image directly. Otherwise each floor whose background path equals the download
        /// URL gets the texture and the local file path.
        /// </summary>
        private void BackgroundImgCall(EventBase eb)
        {
            ImageDownloadEvent imageEvent = eb as ImageDownloadEvent;
            ResMessages msg = imageEvent.ResponseMsg;

            if (msg == ResMessages.Success)
            {
                TSingleton<LoadImg>.Instance().ReloadTexture(imageEvent.ImgPath, (filePath, texture, objt) =>
                {
                    if (null != texture)
                    {
                        List<Floor> floors = TSingleton<House>.Instance().GetFloors();
                        if (floors.Count == 1 && string.IsNullOrEmpty(floors[0].GetBackgroundImgPath()))
                        {
                            floors[0].SetBackgroundImg(texture);
                            floors[0].SetBackgroundImgPath(filePath);
                        }
                        else
                        {
                            for (int i = 0; i < floors.Count; i++)
                            {
                                if (imageEvent.Url == floors[i].GetBackgroundImgPath())
                                {
                                    floors[i].SetBackgroundImg(texture);
                                    floors[i].SetBackgroundImgPath(filePath);
                                }
                            }
                        }
                    }
                }, null);
            }
            else
            {
                // A failed download is only reported to the user; the floors keep their current
                // state.
                TSingleton<UIHelper>.Instance().LogMessage("背景图下载失败(~_~)：" + imageEvent.ResponseMsg, MessageColor.Black);
            }
        }

        /// <summary>
        /// Waits for the end of the frame, then captures the CameraManager camera into strFilename.
        /// It records the file name, or an empty string on failure, in options.strScreenShot, so
        /// options must not be null.
        /// </summary>
        public IEnumerator TakeScreenShot(string strFilename, SimpleCallback pre, SimpleCallback post, SavingOptions options)
        {
            yield return new WaitForEndOfFrame();

            FileHelper.DeleteFile(strFilename);
            if (TakeScreenShot(TSingleton<CameraManager>.Instance().GetCamera(), strFilename, pre, post, options))
            {
                options.strScreenShot = strFilename;
            }
            else
            {
                options.strScreenShot = "";
            }
        }

        /// <summary>
        /// Returns false only when an exception is thrown. If the capture produces no data, nothing
        /// is written but true is still returned.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, string strFilename, SimpleCallback preCallback, SimpleCallback postCallback, System.Object userData)
        {
            try
            {
                byte[] arr;
                if (TakeScreenShot(camera, out arr, preCallback, postCallback, userData))
                {
                    File.WriteAllBytes(strFilename, arr);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("[GameClient.TakeScreenShot] fails : " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renders the camera into a temporary 1000x850 texture, reads it back, scales it to
        /// 400x340 and encodes it as JPG. preCallback runs after the camera has been redirected and
        /// before Render, so scene changes it makes show in the shot; postCallback runs after
        /// everything is restored.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, out byte[] arrFileData, SimpleCallback preCallback, SimpleCallback postCallback, System.Object userData)
        {
            int ScreenShotWidth = 1000;
            int ScreenShotHeight = 850;

            float srcx = 0;
            float srcy = 0;

            // A temporary render texture with a 24-bit depth buffer, released after the pixels are
            // read.
            RenderTexture shot = RenderTexture.GetTemporary(ScreenShotWidth, ScreenShotHeight, 24);
            RenderTexture bak = camera.targetTexture;
            camera.targetTexture = shot;

            if (null != preCallback)
                preCallback(userData);

            // 渲染画面并读取屏幕快照
            camera.Render();

            // ReadPixels reads from RenderTexture.active, so the current target is saved here and
            // restored after the read.
            RenderTexture screenShot = RenderTexture.active;
            RenderTexture.active = shot;
            Texture2D screenShotT2D = new Texture2D(ScreenShotWidth, ScreenShotHeight, TextureFormat.RGB24, false);
            screenShotT2D.ReadPixels(new Rect(srcx, srcy, ScreenShotWidth, ScreenShotHeight), 0, 0);
            screenShotT2D.Apply();
            
            TextureScale.Point(screenShotT2D, SCREENSHOT_WIDTH, SCREENSHOT_HEIGHT);
            
            camera.targetTexture = bak;
            RenderTexture.active = screenShot;
            RenderTexture.ReleaseTemporary(shot);

            arrFileData = screenShotT2D.EncodeToJPG();
            // The CPU texture is destroyed once encoded; only the JPG bytes are kept.
            UnityEngine.Object.Destroy(screenShotT2D);

            if (null != postCallback)
                postCallback(userData);

            return null != arrFileData;
        }

        /// <summary>
        /// Same pattern as the wrapper above, at a size the caller chooses and with an optional
        /// extra render step.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, string strFilename, int Width, int Height, OnExtraRender call = null)
        {
            try
            {
                byte[] arr;
                if (TakeScreenShot(camera, Width, Height, out arr, call))
                {
                    File.WriteAllBytes(strFilename, arr);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("[GameClient.TakeScreenShot] fails : " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// arrFileData is cleared first so the out value is assigned even when an exception returns
        /// false. It may still hold data if only the file write failed.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, string strFilename, int Width, int Height, out byte[] arrFileData)
        {
            arrFileData = null;
            try
            {
                if (TakeScreenShot(camera, Width, Height, out arrFileData))
                {
                    File.WriteAllBytes(strFilename, arrFileData);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("[GameClient.TakeScreenShot] fails : " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renders at exactly Width x Height and scales to the same size. Any OnExtraRender is
        /// handed to SystemManager before the camera renders.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, int Width, int Height, out byte[] arrFileData, OnExtraRender call = null)
        {
            int ScreenShotWidth = Width;
            int ScreenShotHeight = Height;

            //以下是获取截屏图片的2D图
            float srcx = 0;
            float srcy = 0;

            if (call != null)
            {
                TSingletonComponent<SystemManager>.Instance().SetExtraRender(call);
            }

            RenderTexture shot = RenderTexture.GetTemporary(ScreenShotWidth, ScreenShotHeight, 24);
            RenderTexture bak = camera.targetTexture;
            camera.targetTexture = shot;
            camera.Render();
            RenderTexture screenShot = RenderTexture.active;
            RenderTexture.active = shot;
            Texture2D screenShotT2D = new Texture2D(ScreenShotWidth, ScreenShotHeight, TextureFormat.RGB24, false);
            screenShotT2D.ReadPixels(new Rect(srcx, srcy, ScreenShotWidth, ScreenShotHeight), 0, 0);
            screenShotT2D.Apply();
            TextureScale.Point(screenShotT2D, Width, Height);
            camera.targetTexture = bak;
            RenderTexture.active = screenShot;
            RenderTexture.ReleaseTemporary(shot);
            arrFileData = screenShotT2D.EncodeToJPG();
            UnityEngine.Object.Destroy(screenShotT2D);

            return null != arrFileData;
        }
    }


}
