/*
 * Marks player jobs as invalid when the content they point to is missing. It runs once when the
 * app finishes initializing and again each time a player job is completed. Each run loads every
 * job, character, sword, map location, location item, vlog and episode. It then checks each job's
 * quest giver and the target of each task against those lists. It only ever clears IsValid and
 * never sets it back to true. Dispose removes both signal subscriptions.
 */
using System;
using System.Linq;
using Common.Signals;
using Common.Repositories;
using Zenject;

namespace SeldeTra.ForHireApp
{
public class JobValidator: IDisposable
{
    AppDidInitializeSignal _appDidInitializeSignal;
    PlayerJobCompletedSignal _jobCompletedSignal;
    PlayerJobRepository _playerJobRepository;
    CharacterRepository _characterRepository;
    SwordRepository _swordRepository;
    MapLocationRepository _locationRepository;
    MapLocationItemRepository _locationItemRepository;
    VlogRepository _vlogRepository;
    VideoRepository _videoRepository;

    [Inject]
    public JobValidator(AppDidInitializeSignal appDidInitializeSignal,
        PlayerJobCompletedSignal jobCompletedSignal,
        PlayerJobRepository playerJobRepository,
        CharacterRepository characterRepository,
        SwordRepository swordRepository,
        MapLocationRepository locationRepository,
        MapLocationItemRepository locationItemRepository,
        VlogRepository vlogRepository,
        VideoRepository videoRepository)
    {
        _appDidInitializeSignal = appDidInitializeSignal;

        _jobCompletedSignal = jobCompletedSignal;
        _playerJobRepository = playerJobRepository;
        _characterRepository = characterRepository;
        _swordRepository = swordRepository;
        _locationRepository = locationRepository;
        _locationItemRepository = locationItemRepository;
        _vlogRepository = vlogRepository;
        _videoRepository = videoRepository;

        // Subscribing in the constructor means validation needs no separate start call, only the
        // signals.
        _appDidInitializeSignal.Event += ValidateJobs;

        _jobCompletedSignal.Event += OnJobComplete;
    }

    /// <summary>
    /// The completed job's id is ignored. Every job is validated again, not just this one.
    /// </summary>
    void OnJobComplete(uint obj)
    {
        ValidateJobs();
    }
    public void Dispose()
    {
        _appDidInitializeSignal.Event -= ValidateJobs;
        _jobCompletedSignal.Event -= OnJobComplete;
    }

    private void ValidateJobs()
    {
        // All lists are fetched once per run and reused for every job, instead of querying each
        // repository per task.
        var playerJobs = _playerJobRepository.GetAllPlayerJobs();

        var characters = _characterRepository.GetAllCharacters();
        var swords = _swordRepository.GetAllSwords();
        var locations = _locationRepository.GetAllLocations();
        var locationItems = _locationItemRepository.GetAllLocationItems();
        var vlogs = _vlogRepository.GetVlogs();
        var episodes = _videoRepository.GetAllEpisodes();

        // loop all player jobs
        foreach (var job in playerJobs)
        {
            // check the job's quest giver
            var characterGiver = characters.FirstOrDefault(character => character.Id == job.QuestGiver);
            // A job whose quest giver id matches no character is invalid, and its tasks are not
            // checked.
            if (characterGiver == null)
            {
                job.IsValid = false;
                continue;
            }
            // A giver that exists but is invalid or locked also makes the job invalid, and its
            // tasks are skipped.
            if (!characterGiver.IsValid || characterGiver.Locked)
            {
                job.IsValid = false;
                continue;
            }

            // The loop keeps going after a failed task. A job is invalid if any one of its tasks
            // fails. Example: a view_sword task with content_item_id 7 and no sword whose Id is 7
            // sets IsValid to false.
            foreach(var task in job.Tasks)
            {
                // Task types with no case below are not checked and never change IsValid.
                switch(task.type)
                {
                    case GalnoRex.Content.JobVO.JobTaskType.view_sword:
                        if (swords.Any(s => s.Id == task.content_item_id) == false)
                        {
                            job.IsValid = false;
                        }
                        break;
                    case GalnoRex.Content.JobVO.JobTaskType.read_character_bio:
                        if (characters.Any(c => c.Id == task.content_item_id) == false)
                        {
                            job.IsValid = false;
                        }
                        break;
                    // Both location task types are checked by map_location_id, not
                    // content_item_id.
                    case GalnoRex.Content.JobVO.JobTaskType.visit_map_location:
                    case GalnoRex.Content.JobVO.JobTaskType.explore_map_location:
                        if (locations.Any(l => l.Id == task.map_location_id) == false)
                        {
                            job.IsValid = false;
                        }
                        break;
                    // Location items are looked up by content_item_id, not by map location.
                    case GalnoRex.Content.JobVO.JobTaskType.find_map_location_item:
                        if (locationItems.Any(c => c.Id == task.content_item_id) == false)
                        {
                            job.IsValid = false;
                        }
                        break;
                    case GalnoRex.Content.JobVO.JobTaskType.watch_vlog:
                        if (vlogs.Any(l => l.Id == task.content_item_id) == false)
                        {
                            job.IsValid = false;
                        }
                        break;
                    // watch_cyoa tasks are checked against the video repository's episodes.
                    case GalnoRex.Content.JobVO.JobTaskType.watch_cyoa:
                        if(episodes.Any(l => l.Id == task.content_item_id) == false)
                        {
                            job.IsValid = false;
                        }
                        break;
                }
            }
            
        }

    }
}
}
