-- The example's main Lua: defines the globals that GNet reads and prints what reaches each.
local updates = 0

function start()
    print("loadingview start")
    CS.LCC.CallLogicLua("ping")
end

function update()
    updates = updates + 1
    if updates % 60 == 0 then
        print("loadingview update " .. updates)
    end
end

function onMainLuaMessage(data)
    print("onMainLuaMessage " .. data)
end

function onRelogin()
    print("onRelogin")
    CS.LCC.Send('{"cmd":"hello"}')
end

function onNetMessageIn(json)
    print("onNetMessageIn " .. json)
end

function CallBridgeMethod(data)
    print("CallBridgeMethod " .. data)
end

function onApplicationQuit()
    print("onApplicationQuit")
end

function onApplicationPause(pause)
    print("onApplicationPause " .. tostring(pause))
end

function onApplicationFocus(focus)
    print("onApplicationFocus " .. tostring(focus))
end

function reloginDiffVersion()
    print("reloginDiffVersion")
end
