/*
 * Requests textures through the injected downloader ahead of their use. Initialize stores the
 * collections returned by the character, sword, location, location item, vlog and episode
 * repositories and subscribes to the login and job-started signals; Dispose unsubscribes. On login
 * it starts one sequence for all skin images and another for sword images followed by landmarks.
 * When a job starts, it gathers every image the job's tasks refer to and downloads them one after
 * another. Each download is wrapped as a Func<IPromise> so Promise.Sequence starts it only after
 * the previous one resolves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Content;
using Common.Download;
using Common.Repositories;
using Common.Signals;
using GalnoRex;
using GalnoRex.Content;
using GalnoRex.Signals;
using RestSharp.Extensions;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.Shared
{
  public class SyncDownloader : IDisposable, IInitializable
  {
    [Inject]
    private LoggedInSignal _loggedInSignal;
    [Inject] 
    private IAssetDownloader<Texture2D> _textureDownloader;
    [Inject]
    private SwordRepository _swordRepository;
    [Inject]
    private MapLocationRepository _locationRepository;
    [Inject]
    private PlayerJobRepository _jobRepository;
    [Inject]
    private PlayerJobRepository _playerJobRepository;
    [Inject]
    private CharacterRepository _characterRepository;
    [Inject]
    private MapLocationItemRepository _locationItemRepository;
    [Inject]
    private VlogRepository _vlogRepository;
    [Inject]
    private VideoRepository _videoRepository;
    [Inject]
    private PlayerJobStartedSignal _playerJobStartedSignal;
    [Inject]
    private RewardCollectionSkinRepository _skinRepository;
    /// <summary>
    /// Set in Initialize and only read afterwards; lookups below scan them with FirstOrDefault by
    /// Id, so an Id with no match just adds no image.
    /// </summary>
    private IEnumerable<Character> _contacts;
    private IEnumerable<Sword> _swords;
    private IEnumerable<MapLocation> _locations;
    private IEnumerable<LocationItem> _locationItems;
    private IEnumerable<VlogVideo> _vlogs;
    private IEnumerable<EpisodeVideo> _videos;

    public void Initialize()
    {
      _contacts = _characterRepository.GetAllCharacters();
      _swords = _swordRepository.GetAllSwords();
      _locations = _locationRepository.GetAllLocations();
      _locationItems = _locationItemRepository.GetAllLocationItems();
      _vlogs = _vlogRepository.GetVlogs();
      _videos = _videoRepository.GetAllEpisodes();
      // Handlers are attached only after the collections are stored, so they never run with these
      // fields unset.
      _loggedInSignal.Event += HandleLoggedIn;
      _playerJobStartedSignal.Event += PreloadJobImages;
    }

    public void Dispose()
    {
      _loggedInSignal.Event -= HandleLoggedIn;
      _playerJobStartedSignal.Event -= PreloadJobImages;
    }

    private void HandleLoggedIn()
    {
      DownloadAllImages();
    }

    /// <summary>
    /// Receives the started job's id; an id with no job does nothing.
    /// </summary>
    private void PreloadJobImages(uint id)
    {
      var job = _jobRepository.GetPlayerJobById(id);
      if(job == null)
      {
        return;
      }

      // Promise.Sequence chains the factories with Then, so a rejected download rejects the chain
      // and the remaining images are not started.
      var images = GetJobImages(job);
      // Download sequentially
      Promise.Sequence(images).Done();
    }

    /// <summary>
    /// Builds the list in task order. For each task it adds the dialogue characters' contact
    /// images, then the task icon when it is non-empty, then the content images chosen by
    /// task.type. Duplicates are kept, e.g. a character in two dialogues adds its ContactImage
    /// twice.
    /// </summary>
    private IEnumerable<Func<IPromise>> GetJobImages(PlayerJob job)
    {
      var images = new List<Func<IPromise>>();
      foreach(var task in job.Tasks)
      {
        // dialog characters
        foreach(var dialogue in task.dialogues)
        {
          var character = _contacts.FirstOrDefault(c => c.Id == dialogue.characterId);
          if(character != null)
          {
            images.Add(Download(character.ContactImage));
          }
        }

        // tasks
        if(!string.IsNullOrEmpty(task.job_task_icon))
        {
          images.Add(Download(task.job_task_icon));
        }
        
        // Content item
        switch(task.type)
        {
          case JobVO.JobTaskType.view_sword:
          {
            var sword = _swords.FirstOrDefault(s => s.Id == task.content_item_id);
            if(sword != null)
            {
              images.Add(Download(sword.ImageUrl));
            }
            break;
          }
          // A bio task adds three images of the character whose Id equals content_item_id.
          case JobVO.JobTaskType.read_character_bio:
          {
            var character = _contacts.FirstOrDefault(c => c.Id == task.content_item_id);
            if(character != null)
            {
              images.Add(Download(character.ContactImage));
              images.Add(Download(character.AlignmentImage));
              images.Add(Download(character.FullImage));
            }
            break;
          }
          // Both location task types look the location up by map_location_id, not content_item_id.
          case JobVO.JobTaskType.visit_map_location:
          case JobVO.JobTaskType.explore_map_location:
          {
            FindAndAddLocation(images, task.map_location_id);
            break;
          }
          // The item image is added before and independently of the location, so an item whose
          // location is missing still adds its own image.
          case JobVO.JobTaskType.find_map_location_item:
          {

            var item = _locationItems.FirstOrDefault(c => c.Id == task.content_item_id);
            if( item != null )
            {
              images.Add( Download( item.Image ) );
            }

            FindAndAddLocation(images, task.map_location_id);

            break;
          }
          case JobVO.JobTaskType.watch_vlog:
          {
            var vlog = _vlogs.FirstOrDefault(l => l.Id == task.content_item_id);
            if(vlog != null)
            {
              images.Add(Download(vlog.ThumbnailUrl));
            }
            break;
          }
          case JobVO.JobTaskType.watch_cyoa:
          {
            var video = _videos.FirstOrDefault(l => l.Id == task.content_item_id);
            if(video != null)
            {
              images.Add(Download(video.ThumbnailUrl));
            }
            break;
          }
          // Any other task type adds only the dialogue and icon images gathered above.
          default:
          {
            break;
          }
        }
      }

      return images;
    }

    /// <summary>
    /// Adds the landmark, main image and each street background, e.g. a location with three
    /// backgrounds adds five downloads; no match adds nothing.
    /// </summary>
    private void FindAndAddLocation(List<Func<IPromise>> images, uint id)
    {
      var location = _locations.FirstOrDefault(l => l.Id == id);
      if(location != null)
      {
        images.Add(Download(location.LandmarkImage));
        images.Add(Download(location.ImageUrl));
        foreach(var image in location.StreetBackgrounds)
        {
          images.Add(Download(image));
        }
      }
    }

    /// <summary>
    /// Flattens every collection's Skins and adds four image strings per skin in a fixed order,
    /// e.g. two collections with three skins each give 24 entries.
    /// </summary>
    private IEnumerable<string> GetAllSkins()
    {
      var localImages = new List<string>();
      var skins = _skinRepository.GetAllSkins().SelectMany(skin => skin.Skins);
      foreach(var skin in skins)
      {
        localImages.Add(skin.bottom_image);
        localImages.Add(skin.lock_image);
        localImages.Add(skin.top_closed_image);
        localImages.Add(skin.top_open_image);
      }

      return localImages;
    }

    private void DownloadAllImages()
    {
      // Select is lazy, so these wrappers are made when Sequence enumerates them, and each
      // download starts only at its turn.
      var swordImages = _swords.Select(sword => Download(sword.ImageUrl));
      var landmarks = _locations.Select(loc => Download(loc.LandmarkImage));
      var skinImages = GetAllSkins().Select(s=>Download(s));

      // The two sequences run side by side; landmarks begin only after every sword image has
      // resolved.
      Promise.Sequence(skinImages).Done();
      Promise.Sequence(swordImages).ThenSequence(() => landmarks).Done();
    }

    /// <summary>
    /// Returns a factory rather than starting the request, so the caller decides when it runs; the
    /// texture result is dropped and turned into a plain resolved promise to fit Promise.Sequence.
    /// </summary>
    private Func<IPromise> Download( string url )
    {
      return () => _textureDownloader.Download(url).Then(c=> Promise.Resolved());
    }
  }
}
